/*
 * Stores the serialized data for one spline point: position, surface index, turn circle radius and
 * angle, slope angle with its sine and cosine, ramp angle, speed limit, whether braking is
 * allowed, and the surface normal. Every property is a plain get and set over its field, with no
 * checks or derived values.
 */
using UnityEngine;

[System.Serializable]
public class SplinePoint
{
    public const float k_maxRadius = 9999.9f;

    [SerializeField]
    Vector3 m_pos;

    [SerializeField]
    int m_surfaceIndex;

    [SerializeField]
    float m_turnCircleRadius;

    [SerializeField]
    float m_turnAngle;

    /// <summary>
    /// Setting SlopeTheta does not recompute SlopeSinTheta or SlopeCosTheta, so code that changes
    /// the slope must set all three together to keep them consistent.
    /// </summary>
    [SerializeField]
    float m_slopeTheta;

    [SerializeField]
    float m_slopeSinTheta;

    [SerializeField]
    float m_slopeCosTheta;

    [SerializeField]
    float m_rampAngle;

    [SerializeField]
    float m_speedLimitMPS;

    /// <summary>
    /// New points allow braking and face straight up unless these defaults are changed.
    /// </summary>
    [SerializeField]
    bool m_canBrake = true;

    [SerializeField]
    Vector3 m_normal = Vector3.up;

    public Vector3 Position
    {
        get
        {
            return m_pos;
        }
        set
        {
            m_pos = value;
        }
    }
    public int SurfaceIndex
    {
        get
        {
            return m_surfaceIndex;
        }
        set
        {
            m_surfaceIndex = value;
        }
    }

    /// <summary>
    /// Radius exposes m_turnCircleRadius under a shorter name.
    /// </summary>
    public float Radius
    {
        get
        {
            return m_turnCircleRadius;
        }
        set
        {
            m_turnCircleRadius = value;
        }
    }

    public float SlopeTheta
    {
        get
        {
            return m_slopeTheta;
        }
        set
        {
            m_slopeTheta = value;
        }
    }

    public float SlopeSinTheta
    {
        get
        {
            return m_slopeSinTheta;
        }
        set
        {
            m_slopeSinTheta = value;
        }
    }

    public float SlopeCosTheta
    {
        get
        {
            return m_slopeCosTheta;
        }
        set
        {
            m_slopeCosTheta = value;
        }
    }

    public float RampAngle
    {
        get
        {
            return m_rampAngle;
        }
        set
        {
            m_rampAngle = value;
        }
    }

    public float TurnAngle
    {
        get
        {
            return m_turnAngle;
        }
        set
        {
            m_turnAngle = value;
        }
    }

    public bool CanBrake
    {
        get
        {
            return m_canBrake;
        }
        set
        {
            m_canBrake = value;
        }
    }

    /// <summary>
    /// SpeedLimit exposes m_speedLimitMPS the same way.
    /// </summary>
    public float SpeedLimit
    {
        get
        {
            return m_speedLimitMPS;
        }
        set
        {
            m_speedLimitMPS = value;
        }
    }

    public Vector3 Normal
    {
        get
        {
            return m_normal;
        }
        set
        {
            m_normal = value;
        }
    }
}
