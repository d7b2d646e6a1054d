using UnityEngine;

/// <summary>
/// A track-side camera that keeps a car in view. RaceManager sets each one up when the race is
/// set up and may hand it a car to watch.
/// </summary>
public class CameraSplineFollower : MonoBehaviour
{
    AICar m_target;

    public void Setup()
    {
        m_target = null;
    }

    public void SetCameraTarget(AICar car)
    {
        m_target = car;
    }

    void Update()
    {
        if (m_target != null)
            transform.rotation = Quaternion.LookRotation(m_target.transform.position - transform.position, Vector3.up);
    }
}
