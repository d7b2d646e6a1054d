/*
 * Holds the car's renderers and effect handles, wheel state, body dimensions, collision shapes and
 * 2D rigid-body state. The physics works on m_momentum and m_yawMomentum, deriving m_velocity and
 * m_yawVelocity through the inverse mass and inverse inertia. The corner and plane tables feed the
 * wall and car collisions.
 */
using UnityEngine;

public partial class AICar : MonoBehaviour
{
    /// VISUAL ///

    protected MeshRenderer m_mesh;

    protected SpriteRenderer[] m_sprites;

    protected SpriteRenderer m_raceSprite;

    protected SpriteRenderer m_rankSprite;

    protected TrailRenderer m_trail;

    protected TrailRenderer m_qualifyingTrail;       // Fancy quali trail...

    protected ParticleSystem m_smokeVfx;

    protected ParticleSystem m_fireVfx;

    protected ParticleSystem m_sparkVfx;

    protected ParticleSystem m_boostVfx;             // Using this for "attack" mode

    protected ParticleSystem m_safetyLightsVfx;

    protected float m_smokeTime;

    protected int m_qualifyingRank = 3 * 33;

    protected int m_raceRank = 3 * 33;

    protected float m_bestQualifyingLapTime;

    public bool m_autoQualifying;

    /// <summary>
    /// −1 while the car is not registered with a track.
    /// </summary>
    protected int m_carIndex = -1;

    //CAR

    public struct Wheel
    {
        public Transform m_suspension;
        public Transform m_transform;

        public Vector3 m_posWorld;
        /// <summary>
        /// Offset from the car's centre: x to the right, z forward, and y taken from the wheel
        /// model's height.
        /// </summary>
        public Vector3 m_bindPos;
        public WheelSurface m_surface;
        /// <summary>
        /// The grip excess from the last ApplyTyreForces call for this wheel.
        /// </summary>
        public float m_skid;
        public float m_roll;
        public float m_radius;
        public bool m_onKerb;
        public bool m_front;
    }

    /// <summary>
    /// UpdateTransforms sets the surface under each wheel, and GetTyreFriction picks its friction
    /// table from it.
    /// </summary>
    public enum WheelSurface : byte
    {
        TrackDry,
        TrackDamp,
        TrackWet,
        Gravel,
        Grass,
    }

    public const float kCarLength = 6.0f;
    public const float kCarWidth = 2.4f;
    public const float kCarHalfLength = kCarLength / 2.0f;
    public const float kCarHalfWidth = kCarWidth / 2.0f;

    // Values that might feasabily change based on performance
    // mods or damage...
    private const float kCoefficientOfLift = 1.8f;

    protected Wheel[] m_wheels = new Wheel[4];

    /// <summary>
    /// Side and end signs for each corner index, used by GetWorldCorner: x selects right or left
    /// and y selects front or back.
    /// </summary>
    protected static Vector2[] cornerSigns = {
        new Vector2(+1.0f, +1.0f), //+x +y
        new Vector2(+1.0f, -1.0f), //+x -y
        new Vector2(-1.0f, +1.0f), //-x +y
        new Vector2(-1.0f, -1.0f) };//-x -y

    /// <summary>
    /// The four faces of the car box in local space. CollideWithCar treats a negative PointDistance
    /// as a point inside that face.
    /// </summary>
    protected static Plane2d[] carBoxPlanes = {
        new Plane2d( -1f, 0f, -kCarHalfWidth),
        new Plane2d(+1f, 0f, -kCarHalfWidth),
        new Plane2d( 0f, -1f, -kCarHalfLength),
        new Plane2d( 0f, +1f, -kCarHalfLength)};

    /// <summary>
    /// Scratch buffers that CollideWithCar reuses for both of its passes.
    /// </summary>
    protected Vector2[] cornerWorld = new Vector2[4]; //cache corner calcs...
    protected Vector2[] cornerLocal = new Vector2[4];

    //motion
    protected Vector2 m_position;
    protected Vector2 m_velocity;

    protected Vector2 m_momentum; //accumulator for 2nd newton step
    protected Vector2 m_acceleration;
    protected float m_mass;
    protected float m_invMass; //derived

    protected float m_yaw;
    protected float m_yawVelocity;

    protected float m_yawMomentum; //accumulator for 2nd newton step
    protected float m_yawAcceleration;
    protected float m_inertia;
    protected float m_invInertia; //derived

    /// <summary>
    /// Simulated time not yet matched by a rendered frame; see UpdateTransforms.
    /// </summary>
    protected float m_physTime;

    //controls
    public Cinemachine.CinemachineVirtualCameraBase CurrentCamera;
    /// <summary>
    /// Pedal shares set by UpdateDriving: throttle from 0 to 1, and brake from 0 up to
    /// targetBrakeScale. Steering runs from −1 to 1 and is scaled by kSteeringLimit.
    /// </summary>
    protected float m_accelerator;
    protected float m_brake;
    protected float m_steering;

    protected bool m_hardStop; //must stay fucking still!
    /// <summary>
    /// 45° in radians, the steering angle at full lock.
    /// </summary>
    protected const float kSteeringLimit = Mathf.PI * (45.0f / 180.0f);
}
