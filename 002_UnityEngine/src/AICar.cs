/*
 * Simulates one race car on an AITrack as a 2D rigid body in the world XZ plane, and drives it
 * along a window of upcoming track spans. UpdatePerformanceProfile turns driver stats, the car
 * loadout, the setup and any breakdowns into factors and speed-band time tables. UpdateDriving
 * reads those factors and the window to set throttle, brake and steering, and it advances the
 * window as spans are passed. UpdatePhysicsA converts the pedals into tyre forces and momentum;
 * the collision methods correct momentum and position with impulses; UpdatePhysicsB integrates
 * position and recomputes track distance and speed. UpdateObstacles marks which lateral slots
 * other cars occupy on each window span, and AvoidObstacles moves the window's Line values around
 * them, while the remaining code handles race and qualifying setup, pit stops, laps, ranking,
 * tyres, fuel, breakdowns and visuals.
 */
using System;
using UnityEngine;

public partial class AICar : MonoBehaviour
{
    /// <summary>
    /// Speed cap in the same units as the velocity magnitude. UpdateDriving applies it when the
    /// span after next ends at a slow pit-lane point, and it also uses it as the braking target for
    /// window entry 4 when that entry ends at such a point.
    /// </summary>
    private const float kPitLaneMaxSpeed = 41.666668f;
    /// <summary>
    /// Speed cap that UpdateDriving applies to every car while RaceManager reports the safety car
    /// as active. It is skipped when the pit-lane cap already applies.
    /// </summary>
    private const float kSafetyActiveMaxSpeed = 69.44444f;
    /// <summary>
    /// The steering target distance is speed times this value, so the car aims at where it would be
    /// in half a second. GetSteeringTargetPos raises any distance under 10 to 10.
    /// </summary>
    private const float kSteeringLookAheadScale = 0.5f;
    /// <summary>
    /// Radius split used by GetCarComponentCornerSpeedScale: radii under 60 use the LowSpeedCorner
    /// factor, and radii of 60 or more use the HighSpeedCorner factor.
    /// </summary>
    private const float kLowSpeedCornerRadius = 60.0f;
    /// <summary>
    /// AvoidObstacles gives garage spans a lateral line value beyond the span edge, so the car
    /// steers into its box. For driver 0 with the garage on the right this is 1 + 0.96 = 1.96; with
    /// the garage on the left it is -0.96.
    /// </summary>
    private const float kPitLaneOffsetDriver0 = 0.96000004f;
    /// <summary>
    /// The same offset for driver index 1, set further out so the two team cars use separate spots:
    /// 4.12 on the right side, or -3.12 on the left.
    /// </summary>
    private const float kPitLaneOffsetDriver1 = 3.1200001f;

    /// <summary>
    /// If a teammate ahead has AllowPast, UpdateObstacles tells it to pull over when this car is
    /// about to reach it. If this car has AllowPast, it queues behind a teammate ahead instead of
    /// passing.
    /// </summary>
    public ETeamOrders CurrentTeamOrders;

    /// <summary>
    /// Distance covered since the race start. UpdateTrackSpeedAndDistance rebuilds it as the passed
    /// span's distance, plus (lap - 1) track lengths, plus the part of the current span. Ranking
    /// and the remaining-distance maths compare this value across cars.
    /// </summary>
    protected float m_trackDistance;
    /// <summary>
    /// Velocity projected onto the direction between the centres of the passed span and the next
    /// span. It is negative when the car moves backwards along the track.
    /// </summary>
    protected float m_trackSpeed;
    /// <summary>
    /// Selects the driver from the team loadout: 1 gives Driver2 and any other value gives Driver1.
    /// It also picks which garage offset AvoidObstacles uses.
    /// </summary>
    protected int m_myDriverIndex;
    /// <summary>
    /// Number of finished runs stored in m_qualifyingRuns. StartQualify clears it only when the
    /// previous run did not finish.
    /// </summary>
    protected int m_numQualifyingRuns;
    protected bool m_didQualify;
    /// <summary>
    /// Number of laps per qualifying run. IsOnQualifyingLap stays true while m_lap is below this
    /// value plus one. StartQualify sets it to 1 or 2.
    /// </summary>
    protected int m_numQualifyingLaps = -2;
    /// <summary>
    /// Holds up to five finished qualifying runs; StopQualify writes each one at index
    /// m_numQualifyingRuns.
    /// </summary>
    protected QualifyingRun[] m_qualifyingRuns = new QualifyingRun[5];

    /// <summary>
    /// Update calls this every frame while a RaceManager exists, and it rebuilds the derived
    /// performance. It computes driver factors from the stats, car factors from the loadout with
    /// breakdown penalties applied, then the gearing and aero scales, and finally the acceleration
    /// and braking tables read by GetMaxAcceleration and GetMaxDeceleration. Cars of type None skip
    /// the first stage and keep their earlier factors.
    /// </summary>
    public void UpdatePerformanceProfile()
    {
        F1GameRulesData rules = F1GameRules.Rules;

        if (Type != ECarType.None)
        {
            // get driver and car profiles...
            TeamLoadout teamLoadout = SeriesList.Instance.GetTeamLoadout(Team);
            // Opponent cars keep their own drivers but take their car design from the Player
            // loadout. Every other team uses its own loadout for both.
            TeamLoadout carDesignerLoadout = teamLoadout;
            if (Team == Team.Opponent) carDesignerLoadout = SeriesList.Instance.GetTeamLoadout(Team.Player);
            if (teamLoadout != null)
            {
                DriversData driverData = null;
                // Driver index 1 takes Driver2; any other index takes Driver1.
                if (m_myDriverIndex == 1)
                    driverData = teamLoadout.Driver2;
                else
                    driverData = teamLoadout.Driver1;
                DriverData = driverData;
                CarLoadout carLoadout = carDesignerLoadout.Car;

                // update driver factors...
                m_driverFactors.Smoothness = PercentToFactor(driverData.Smoothness);
                // Each stat is a percentage from 0 to 100 that blends between the bad-driver and
                // good-driver rules. For example, a bad value of 0.2, a good value of 0.6 and a
                // Braking stat of 75 give 0.2 + 0.75 × 0.4 = 0.5. Stats outside 0 to 100 clamp to
                // the end values.
                m_driverFactors.BrakingThreshold = LerpPercent(rules.BadDriver.BrakingThreshold, rules.GoodDriver.BrakingThreshold, driverData.Braking);
                m_driverFactors.CorneringSpeedScale = LerpPercent(rules.BadDriver.CorneringSpeedScale, rules.GoodDriver.CorneringSpeedScale, driverData.Cornering);
                m_driverFactors.OvertakingSpeedDelta = LerpPercent(rules.BadDriver.OvertakingSpeedDelta, rules.GoodDriver.OvertakingSpeedDelta, driverData.Overtaking);
                m_driverFactors.SmoothnessTyreWearScale = LerpPercent(rules.BadDriver.SmoothnessTyreWearScale, rules.GoodDriver.SmoothnessTyreWearScale, driverData.Smoothness);
                m_driverFactors.BlockingScale = LerpPercent(rules.BadDriver.BlockingScale, rules.GoodDriver.BlockingScale, driverData.Blocking);

                // UpdateObstacles makes this car queue behind a slower car while the closing speed
                // stays below this delta. Doubling the delta therefore keeps the car queuing at
                // higher closing speeds before it tries to pass.
                if (CurrentDrivingStyle == EDrivingStyle.Conserve)
                {
                    // Mitigate ridiculous turn-around times when using conserve on slow cars...
                    m_driverFactors.OvertakingSpeedDelta *= 2f;
                }

                // update car factors (including damage)...
                m_carFactors.TopSpeed = rules.CarComponents.TopSpeed.Sample(carLoadout.TopSpeed(m_breakdownFactors));
                // Like TopSpeed, each loadout value is read with m_breakdownFactors applied and
                // mapped through its rules curve. Medium-speed cornering feeds Grip, which
                // GetTyreFriction uses to scale friction on every wheel.
                m_carFactors.Acceleration = rules.CarComponents.Acceleration.Sample(carLoadout.Acceleration(m_breakdownFactors));
                m_carFactors.Deceleration = rules.CarComponents.Deceleration.Sample(carLoadout.Deceleration(m_breakdownFactors));
                m_carFactors.FuelEfficiency = rules.CarComponents.FuelEfficiency.Sample(carLoadout.FuelEfficiency(m_breakdownFactors));
                m_carFactors.LowSpeedCorner = rules.CarComponents.LowSpeedCorner.Sample(carLoadout.LowSpeedCorners(m_breakdownFactors));
                m_carFactors.Grip = rules.CarComponents.MediumSpeedCorner.Sample(carLoadout.MedSpeedCorners(m_breakdownFactors));
                m_carFactors.HighSpeedCorner = rules.CarComponents.HighSpeedCorner.Sample(carLoadout.HighSpeedCorners(m_breakdownFactors));
            }
            else
            {
                // Purely default...?
                m_driverFactors.Smoothness = 1.0f;
                // With no loadout, the car gets good-driver values and neutral car factors of 1.0.
                // BlockingScale keeps whatever value it had before.
                m_driverFactors.BrakingThreshold = rules.GoodDriver.BrakingThreshold;
                m_driverFactors.CorneringSpeedScale = rules.GoodDriver.CorneringSpeedScale;
                m_driverFactors.OvertakingSpeedDelta = rules.GoodDriver.OvertakingSpeedDelta;
                m_driverFactors.SmoothnessTyreWearScale = rules.GoodDriver.SmoothnessTyreWearScale;
                m_carFactors.TopSpeed = 1.0f;
                m_carFactors.Acceleration = 1.0f;
                m_carFactors.Deceleration = 1.0f;
                m_carFactors.FuelEfficiency = 1.0f;
                m_carFactors.Grip = 1.0f;
                m_carFactors.LowSpeedCorner = 1.0f;
                m_carFactors.HighSpeedCorner = 1.0f;
            }
        }

        // Work out derived physics factors...

        // Gearing...
        m_accelFactor = 0.5f;
        // m_accelFactor blends the acceleration-gearing table with the top-speed-gearing table
        // below. A value of 0 uses GearingAccel only, 1 uses GearingSpeed only, and Manual passes
        // the player's factor straight through. Any unlisted value keeps 0.5.
        switch (CurrentGearing)
        {
            case EGearing.Acceleration: m_accelFactor = 0.0f; break;
            case EGearing.Neutral: m_accelFactor = 0.5f; break;
            case EGearing.TopSpeed: m_accelFactor = 1.0f; break;
            case EGearing.Manual: m_accelFactor = CurrentGearingFactor; break;
        }

        // Aero...
        m_dragScale = 1.0f;
        m_downForceScale = 1.0f;
        // Each preset takes its downforce and drag scales from the rules. Manual blends from
        // TightCorners at factor 0 to LongStraights at factor 1, so a factor of 0.25 sits a
        // quarter of the way along. Any other value leaves both scales at 1.
        switch (CurrentAerodynamics)
        {
            case EAerodynamics.TightCorners:
                m_downForceScale = rules.Downforce.TightCorners;
                m_dragScale = rules.Drag.TightCorners;
                break;
            case EAerodynamics.Corners:
                m_downForceScale = rules.Downforce.Corners;
                m_dragScale = rules.Drag.Corners;
                break;
            case EAerodynamics.Neutral:
                m_downForceScale = rules.Downforce.Neutral;
                m_dragScale = rules.Drag.Neutral;
                break;
            case EAerodynamics.Straights:
                m_downForceScale = rules.Downforce.Straights;
                m_dragScale = rules.Drag.Straights;
                break;
            case EAerodynamics.LongStraights:
                m_downForceScale = rules.Downforce.LongStraights;
                m_dragScale = rules.Drag.LongStraights;
                break;
            case EAerodynamics.Manual:
                m_downForceScale = Mathf.Lerp(rules.Downforce.TightCorners, rules.Downforce.LongStraights, CurrentAerodynamicsFactor);
                m_dragScale = Mathf.Lerp(rules.Drag.TightCorners, rules.Drag.LongStraights, CurrentAerodynamicsFactor);
                break;
        }

        // Acceleration profile, derived from various factors including
        // gearing, engine mode, engines damage...
        float oneOverEngineModePowerScale = 1.0f / rules.EngineModePowerScale.GetValueForEngineMode(CurrentEngineMode);

        // The safety car uses a fixed table. Its first band takes 3 s, so it accelerates at 27.78
        // / 3 ≈ 9.26. The later gaps are about 1,000,000, so above 100 kph its acceleration is
        // close to zero. Its downforce scale is also forced to 0.2.
        if (Type == ECarType.SafetyCar)
        {
            // Safety car is simpler...
            m_accelSpeedTime[1] = 3.0f;
            m_accelSpeedTime[2] = 1000000.0f;
            m_accelSpeedTime[3] = 2000000.0f;
            m_accelSpeedTime[4] = 3000000.0f;
            m_downForceScale = 0.2f;
        }
        else
        {
            // We don't actually use any of the values above 300...
            m_accelSpeedTime[1] = Mathf.Lerp(rules.GearingAccel.Kph_100, rules.GearingSpeed.Kph_100, m_accelFactor) * oneOverEngineModePowerScale / GetCarComponentAccelerationScale();
            // The band lookups divide 100 kph by the gap between neighbouring entries, so these
            // entries act as cumulative times to reach 100, 200, 300 and 400 kph. A stronger
            // engine mode shortens all of them. The lower two bands are divided by the
            // acceleration factor and the upper two by the top-speed factor. For example, an
            // engine scale of 1.25 with factors of 1 turns 2.4 s into 1.92 s.
            m_accelSpeedTime[2] = Mathf.Lerp(rules.GearingAccel.Kph_200, rules.GearingSpeed.Kph_200, m_accelFactor) * oneOverEngineModePowerScale / GetCarComponentAccelerationScale();
            m_accelSpeedTime[3] = Mathf.Lerp(rules.GearingAccel.Kph_300, rules.GearingSpeed.Kph_300, m_accelFactor) * oneOverEngineModePowerScale / GetCarComponentTopSpeedScale();
            m_accelSpeedTime[4] = Mathf.Lerp(rules.GearingAccel.Kph_400, rules.GearingSpeed.Kph_400, m_accelFactor) * oneOverEngineModePowerScale / GetCarComponentTopSpeedScale();
        }


        // Braking profile, derived from braking, grip (tyres), driver...
        m_decelSpeedTime[1] = rules.Braking.Kph_100 / GetCarComponentBrakingScale();
        // The braking entries work the same way for GetMaxDeceleration: a braking factor above 1
        // shortens them and so raises deceleration. Index 0 of both tables is never written and
        // stays 0.
        m_decelSpeedTime[2] = rules.Braking.Kph_200 / GetCarComponentBrakingScale();
        m_decelSpeedTime[3] = rules.Braking.Kph_300 / GetCarComponentBrakingScale();
        m_decelSpeedTime[4] = rules.Braking.Kph_400 / GetCarComponentBrakingScale();
    }

    /// ACCESSORS ///

    public int CarIndex => m_carIndex;
    public int QualifyingRank { get { return m_qualifyingRank; } set { m_qualifyingRank = value; } }
    public int RaceRank => m_raceRank;
    public bool HasRetired => m_retired;
    /// <summary>
    /// Uses an exact float compare, so only a throttle clamped to exactly 1 counts as full.
    /// </summary>
    public bool IsAtFullThrottle => m_accelerator == 1.0f;
    public int DebugForceRaceRank { get; set; }
    public AITrack Track => m_track;
    public int NumberOfPitStops => m_numPitStops;

    /// <summary>
    /// Maps ranks 1 to 14 to ordinal text. Any other rank, including the starting value of 99,
    /// returns the initial string.Empty.
    /// </summary>
    public string RaceRankString
    {
        get
        {
            string raceRank = string.Empty;
            switch(m_raceRank)
            {
                case 1: raceRank = "1st"; break;
                case 2: raceRank = "2nd"; break;
                case 3: raceRank = "3rd"; break;
                case 4: raceRank = "4th"; break;
                case 5: raceRank = "5th"; break;
                case 6: raceRank = "6th"; break;
                case 7: raceRank = "7th"; break;
                case 8: raceRank = "8th"; break;
                case 9: raceRank = "9th"; break;
                case 10: raceRank = "10th"; break;
                case 11: raceRank = "11th"; break;
                case 12: raceRank = "12th"; break;
                case 13: raceRank = "13th"; break;
                case 14: raceRank = "14th"; break;
            }
            return raceRank;
        }
    }

    public int NumSectorTimes => m_sectorTimes.Count;
    /// <summary>
    /// Each entry is the race time that finishSector recorded at a sector line, so the values are
    /// cumulative rather than per-sector durations. An index at or past the count returns 0.
    /// </summary>
    public float GetSectorTime(int sector)
    {
        if (sector < m_sectorTimes.Count)
            return m_sectorTimes[sector];
        return 0.0f;
    }

    public bool IsVisible
    {
        get
        {
            // The safety car counts as visible only during the safety car phase. Any other car on
            // a qualifying lap counts as visible. Otherwise visibility follows the mesh renderer
            // or the rank sprite.
            if (Team == Team.Safety) // safety car doesn't show up in main game...
                return RaceManager.IsSafetyCarActive;
            if (IsOnQualifyingLap)
                return true;
            else
                return m_mesh.isVisible || m_rankSprite.enabled;
        }
    }

    public Vector2 Position => m_position;
    public Vector2 Velocity => m_velocity;
    public float Speed => m_velocity.magnitude;
    /// <summary>
    /// Yaw 0 faces +y (world z), and positive yaw turns toward +x, so a yaw of π/2 gives a Forward
    /// of (1, 0). Right is Forward turned a quarter turn to the side, and Perp2d(Forward) equals
    /// Right.
    /// </summary>
    public Vector2 Forward => new Vector2(Mathf.Sin(m_yaw), Mathf.Cos(m_yaw));
    /// <summary>
    /// The steered variants add steering × 45° to the yaw. UpdatePhysicsA uses them as the contact
    /// axes of the front wheels.
    /// </summary>
    public Vector2 ForwardSteered => new Vector2(Mathf.Sin(m_yaw + (m_steering * kSteeringLimit)), Mathf.Cos(m_yaw + (m_steering * kSteeringLimit)));
    public Vector2 Right => new Vector2(Mathf.Cos(m_yaw), -Mathf.Sin(m_yaw));
    public Vector2 RightSteered => new Vector2(Mathf.Cos(m_yaw + (m_steering * kSteeringLimit)), -Mathf.Sin(m_yaw + (m_steering * kSteeringLimit)));
    public Matrix4x4 CarWorldMatrix => gameObject.transform.localToWorldMatrix;

    /// <summary>
    /// The 2D plane is the world XZ plane: 2D x is world x, 2D y is world z, and the height is 0.
    /// </summary>
    public static Vector3 Vector2dTo3d(Vector2 v)
    {
        return new Vector3(v[0], 0, v[1]);
    }

    public static Vector2 Vector3dTo2d(Vector3 v)
    {
        return new Vector2(v[0], v[2]);
    }

    /// <summary>
    /// Returns a.y·b.x − a.x·b.y, which is the negative of the usual z cross product: a = (1, 0)
    /// and b = (0, 1) give −1. ComputeImpulseDenominator only uses its square.
    /// </summary>
    public static float Cross2d(Vector2 a, Vector2 b)
    {
        return (a[1] * b[0]) - (a[0] * b[1]);
    }

    /// <summary>
    /// Turns (x, y) into (y, −x), a quarter turn clockwise, so (0, 1) becomes (1, 0). It maps
    /// Forward to Right. The point-velocity, force and impulse helpers use the lever arm it
    /// produces for their yaw terms.
    /// </summary>
    public static Vector2 Perp2d(Vector2 v)
    {
        return new Vector2(v[1], -v[0]);
    }


    /// <summary>
    /// Projects the offset from the car onto Right and Forward, so x is the lateral distance and y
    /// the longitudinal distance. LocalPosToWorld reverses this.
    /// </summary>
    public Vector2 WorldPosToLocal(Vector2 worldPos)
    {
        Vector2 d = worldPos - m_position;
        return new Vector2(Vector2.Dot(d, Right), Vector2.Dot(d, Forward));
    }

    /// <summary>
    /// Keeps the engine mode in step with the driving style: Attack runs Overtake and Conserve runs
    /// Low. Any style other than these and Neutral sets None, and with None the fuel and tyre range
    /// lookups return 0.
    /// </summary>
    public void SetDrivingStyle(EDrivingStyle style)
    {
        CurrentDrivingStyle = style;
        switch (style)
        {
            case EDrivingStyle.Attack: CurrentEngineMode = EEngineMode.Overtake; break;
            case EDrivingStyle.Neutral: CurrentEngineMode = EEngineMode.Neutral; break;
            case EDrivingStyle.Conserve: CurrentEngineMode = EEngineMode.Low; break;
            default: CurrentEngineMode = EEngineMode.None; break;
        }
    }

    Vector2 GetWorldCorner(int index)
    {
        return GetWorldCorner(index, m_position, m_yaw);
    }

    /// <summary>
    /// cornerSigns chooses the side and the end. Index 0, (+1, +1), is the corner half a width to
    /// the right and half a length forward: at the origin with yaw 0 that is (1.2, 3.0).
    /// </summary>
    Vector2 GetWorldCorner(int index, Vector2 pos, float yaw)
    {
        float cosYaw = Mathf.Cos(yaw);
        float sinYaw = Mathf.Sin(yaw);
        var f = new Vector2(sinYaw, cosYaw);
        var r = new Vector2(cosYaw, -sinYaw);
        return pos + (kCarHalfWidth * cornerSigns[index].x * r) + (kCarLength / 2.0f * cornerSigns[index].y * f);
    }

    /// <summary>
    /// Places the wheel from its bind offset, with x along Right and z along Forward; y is ignored.
    /// A front wheel with z = 0.3 × 6 = 1.8 sits 1.8 ahead of pos.
    /// </summary>
    Vector2 GetWorldWheelPos(int index, Vector2 pos, float yaw)
    {
        float cosYaw = Mathf.Cos(yaw);
        float sinYaw = Mathf.Sin(yaw);
        var f = new Vector2(sinYaw, cosYaw);
        var r = new Vector2(cosYaw, -sinYaw);
        return pos + (m_wheels[index].m_bindPos.x * r) + (m_wheels[index].m_bindPos.z * f);
    }

    // Takes a local car space pos using cartesian coords assuming car is heading in
    // the direction of +y, and lateral force (turning) is +x
    public Vector2 LocalPosToWorld(Vector2 localPos)
    {
        return m_position + localPos[0] * Right + localPos[1] * Forward; //perform transform on base vectors!
    }

    public Vector2 WorldVectorToLocal(Vector2 worldVec)
    {
        return new Vector2(Vector2.Dot(worldVec, Right), Vector2.Dot(worldVec, Forward));
    }

    public Vector2 LocalVectorToWorld(Vector2 localVec)
    {
        return (localVec[0] * Right + localVec[1] * Forward);
    }

    /// <summary>
    /// Rigid-body point velocity: the linear velocity plus the yaw rate times the Perp2d lever arm.
    /// With zero velocity, a yaw rate of 1 and a point 1 ahead, the point moves at (1, 0), to the
    /// right.
    /// </summary>
    public Vector2 GetWorldVelocityAtWorldPos(Vector2 worldPos)
    {
        return m_velocity + (m_yawVelocity * Perp2d(worldPos - m_position));
    }

    /// <summary>
    /// Adds to the per-step accumulators, which UpdatePhysicsA zeroes first and integrates last.
    /// The torque is the force's component along the Perp2d lever arm.
    /// </summary>
    public void ApplyWorldForceAtWorldPos(Vector2 worldForce, Vector2 worldPos)
    {
        m_acceleration = m_acceleration + worldForce;
        m_yawAcceleration = m_yawAcceleration + Vector2.Dot(worldForce, Perp2d(worldPos - m_position));
    }

    /// <summary>
    /// An impulse changes momentum directly, so callers must recompute m_velocity and m_yawVelocity
    /// afterwards, as the collision handlers do.
    /// </summary>
    public void ApplyWorldImpulseAtWorldPos(Vector2 impulse, Vector2 worldPos)
    {
        m_momentum = m_momentum + impulse;
        m_yawMomentum = m_yawMomentum + Vector2.Dot(impulse, Perp2d(worldPos - m_position));
    }

    /// <summary>
    /// These are the span indices around the car: the span before the passed one, the passed span,
    /// and the first two entries of the racing-line window.
    /// </summary>
    public int PrevPrevSpan => m_passedPassedTrackSpan;
    public int PrevSpan => m_passedLine.TrackSpan;
    public int NextSpan => m_racingLine[0].TrackSpan;
    public int NextNextSpan => m_racingLine[1].TrackSpan;

    /// <summary>
    /// Both ForfeitRace and finishing the last lap push m_lap past the lap count. MoveToGarage
    /// keeps the lap data only while this is true.
    /// </summary>
    public bool HasFinishedRace()
    {
        return m_lap > RaceManager.LapCount;

    }

    /// <summary>
    /// Changing the flag rebuilds the span window, so the pit-lane branch is taken or dropped at
    /// once. Assigning the current value does nothing.
    /// </summary>
    public bool DoPitStop
    {
        get => m_doPitStop;
        set
        {
            if (value != m_doPitStop)
            {
                m_doPitStop = value;
                RebuildRacingLine();
            }
        }
    }

    public float TrackDistance => m_trackDistance;
    /// <summary>
    /// Returns the fraction of the current lap. For example, 12,500 along a 5,000 track gives 2,500
    /// / 5,000 = 0.5.
    /// </summary>
    public float LapProgress
    {
        get
        {
            if (m_track == null)
                return 0.0f;
            else
                return (m_trackDistance % m_track.TrackDistance) / m_track.TrackDistance;
        }
    }

    public float TrackSpeed => m_trackSpeed;

    /// <summary>
    /// Works out how far and how fast the car has moved along the track by interpolating between
    /// the passed span and the next span. UpdatePhysicsB calls it after every move.
    /// </summary>
    protected void UpdateTrackSpeedAndDistance()
    {
        if (m_racingLine == null)
        {
            m_trackDistance = 0.0f;
            m_trackSpeed = 0.0f;
        }
        else
        {
            m_trackDistance = m_track.GetSpan(m_passedLine.TrackSpan).Distance + ((m_lap - 1) * m_track.TrackDistance);
            // t0 and t1 are the signed distances from the car to the passed span line and the next
            // span line. Just after a pass, t0 is at most zero and t1 is positive, so t0 / (t0 −
            // t1) runs from 0 to 1. For example, t0 = −3, t1 = 7, d0 = 100 and d1 = 120 add 0.3 ×
            // 20 = 6.
            float t0 = m_track.GetDistanceToSpan(m_passedLine.TrackSpan, m_position);
            float t1 = m_track.GetDistanceToSpan(m_racingLine[0].TrackSpan, m_position);
            
            float d0 = m_track.GetSpan(m_passedLine.TrackSpan).Distance;
            float d1 = m_track.GetSpan(m_racingLine[0].TrackSpan).Distance;
            // When the next span is span 0 or the pit-lane start-line span, the end distance
            // becomes the track length, so the interpolation runs on to the lap end instead of
            // using that span's own stored distance.
            if ((m_racingLine[0].TrackSpan == 0) ||
                (m_racingLine[0].TrackSpan == m_track.GetPitLaneStartLineSpan()))
                d1 = m_track.TrackDistance;

            m_trackDistance += t0 / (t0 - t1) * (d1 - d0);
            
            // The track direction is taken between the span centres at lateral 0.5, so TrackSpeed
            // ignores sideways motion across the track.
            Vector2 dir = (m_track.GetSpanPosition2d(m_racingLine[0].TrackSpan, 0.5f) - m_track.GetSpanPosition2d(m_passedLine.TrackSpan, 0.5f)).normalized;
            m_trackSpeed = Vector2.Dot(dir, m_velocity);
        }
    }

    public int CurrentLap => m_lap;
    public float CurrentLapTime => m_lapTime;
    public float LastLapTime => m_lastLapTime;
    public float BestLapTime => m_bestLapTime;
    /// <summary>
    /// Derives the sector index within the lap from the number of recorded sector times. With 3
    /// sectors and 5 times, (5 − 1) % 3 = 1. With no sector count it returns 0; with no times
    /// recorded, the C# remainder yields −1.
    /// </summary>
    public int CurrentSectorInLap => RaceManager.SectorCount != 0 ? ((m_sectorTimes.Count - 1) % RaceManager.SectorCount) : 0;
    public float BestQualifyingLapTime { get { return m_bestQualifyingLapTime; } protected set { m_bestQualifyingLapTime = value; } }
    public bool DidQualify => m_didQualify;
    public float RaceTime => m_raceTime;

    /// FUNCTIONS ///

    public void InitComponent(AITrack track)
    {
        // Registration returns the index that serves as this car's bit in span car masks and as
        // its GetCar slot. OnDisable releases it.
        m_track = track;
        m_carIndex = track.RegisterCar(this);

        // Wheels 0 and 1 are the front right and front left (positive x is right), 0.3 car lengths
        // ahead. Wheels 2 and 3 are the rears, 0.42 lengths behind. For a car 6 long that is 1.8
        // ahead and 2.52 behind.
        m_wheels[0].m_front = true;
        m_wheels[1].m_front = true;
        m_wheels[0].m_bindPos = new Vector3( kCarHalfWidth, 0.0f,  0.3f * kCarLength);
        m_wheels[1].m_bindPos = new Vector3(-kCarHalfWidth, 0.0f,  0.3f * kCarLength);
        m_wheels[2].m_bindPos = new Vector3( kCarHalfWidth, 0.0f, -0.42f * kCarLength);
        m_wheels[3].m_bindPos = new Vector3(-kCarHalfWidth, 0.0f, -0.42f * kCarLength);

        m_mass = 700.0f; //kgs
        // Uses the moment of inertia of a solid rectangle, m(w² + l²)/12: 700 / 12 × (2.4² + 6²) ≈
        // 2436.
        m_inertia = (m_mass / 12.0f) * ((kCarWidth * kCarWidth) + (kCarLength * kCarLength));
        m_invMass = 1.0f / m_mass;
        m_invInertia = 1.0f / m_inertia;
    }

    /// <summary>
    /// Caches the child sprites and effect systems by child name. A missing child leaves its field
    /// null, and UpdateVfx and SetBlinkVisible check each field before use. The particle systems
    /// start stopped, and UpdateVfx turns them on when needed.
    /// </summary>
    private void InitVfx()
    {
        m_sprites = gameObject.GetComponentsInChildren<SpriteRenderer>();

        // Find rank and race sprites in order to drive their colour...
        foreach (SpriteRenderer sprite in m_sprites)
        {
            if (sprite.name == "SpriteRank")
                m_rankSprite = sprite;
            else if (sprite.name == "SpriteRace")
                m_raceSprite = sprite;
        }

        // Set marker colour - can't do in Awake as these depend on a non-const for colour...
        if (m_raceSprite != null)
        {
            // Team is cast to an index into TeamColors, so the team enum order must line up with
            // the palette entries.
            if(Team == Team.Safety)
            {
                m_raceSprite.color = Palette.Instance.SafetyCar;
            }
            else
            {
                m_raceSprite.color = Palette.Instance.TeamColors[(int)Team];
            }
        }

        m_trail = gameObject.GetComponentInChildren<TrailRenderer>();

        Transform child;
        child = gameObject.transform.Find("Qualifying Trail");
        if (child)
        {
            m_qualifyingTrail = child.gameObject.GetComponentInChildren<TrailRenderer>();
            if (m_qualifyingTrail)
                m_qualifyingTrail.gameObject.SetActive(false);
        }

        child = gameObject.transform.Find("Car Smoke VFX");
        if (child)
        {
            m_smokeVfx = child.gameObject.GetComponentInChildren<ParticleSystem>();
            if (m_smokeVfx)
                m_smokeVfx.Stop();
        }

        child = gameObject.transform.Find("Car Spark VFX");
        if (child)
        {
            m_sparkVfx = child.gameObject.GetComponentInChildren<ParticleSystem>();
            if (m_sparkVfx)
                m_sparkVfx.Stop();
        }

        child = gameObject.transform.Find("Engine Fire VFX");
        if (child)
        {
            m_fireVfx = child.gameObject.GetComponentInChildren<ParticleSystem>();
            if (m_fireVfx)
                m_fireVfx.Stop();
        }

        // Either of the two child names is accepted for the boost effect.
        child = gameObject.transform.Find("Fast Flame");
        if (!child)
            child = gameObject.transform.Find("Fast Flame VFX");
        if (child)
        {
            m_boostVfx = child.gameObject.GetComponentInChildren<ParticleSystem>();
            if (m_boostVfx)
                m_boostVfx.Stop();
        }

        child = gameObject.transform.Find("Safety Lights VFX");
        if (child)
        {
            m_safetyLightsVfx = child.gameObject.GetComponentInChildren<ParticleSystem>();
            if (m_safetyLightsVfx)
                m_safetyLightsVfx.Stop();
        }
    }

    /// <summary>
    /// Performs the full setup: track registration, the driver index, the effects, and the mesh and
    /// wheel transforms. The wheel transforms come from fixed child names under the body's parent.
    /// If the body child is absent, m_mesh stays null and UpdateTransforms skips wheel rotation.
    /// </summary>
    public void Init(AITrack track, int driverIndex)
    {
        InitComponent(track);

        m_myDriverIndex = driverIndex;

        InitVfx();

        Transform mesh = transform.Find("F1Ferrari/Body");
        if (mesh != null)
        {
            m_mesh = mesh.GetComponent<MeshRenderer>();
            Transform parent = mesh.parent;
            if (parent != null)
            {
                m_wheels[0].m_suspension = parent.Find("SuspensionFrontRight");
                m_wheels[0].m_transform = m_wheels[0].m_suspension.Find("WheelFrontRight");
                m_wheels[1].m_suspension = parent.Find("SuspensionFrontLeft");
                m_wheels[1].m_transform = m_wheels[1].m_suspension.Find("WheelFrontLeft");
                m_wheels[2].m_suspension = parent.Find("SuspensionRearRight");
                m_wheels[2].m_transform = m_wheels[2].m_suspension.Find("WheelRearRight");
                m_wheels[3].m_suspension = parent.Find("SuspensionRearLeft");
                m_wheels[3].m_transform = m_wheels[3].m_suspension.Find("WheelRearLeft");
            }
        }

        // Bind wheels
        for (int i = 0; i < 4; ++i)
        {
            if (m_wheels[i].m_transform != null)
            {
                // Only the height comes from the model; x and z keep the offsets set in
                // InitComponent. Every wheel gets the same radius, which UpdateTransforms uses to
                // turn distance into roll.
                m_wheels[i].m_bindPos.y = m_wheels[i].m_transform.localPosition.y;
            }
            m_wheels[i].m_radius = 0.35f;
        }

    }

    public void ShowSprites(bool show)
    {
        if (m_sprites != null)
        {
            foreach (SpriteRenderer sprite in m_sprites)
            {
                sprite.enabled = show;
            }
        }
    }

    /// <summary>
    /// Lays the rank marker flat with 90° about x and turns it to the given yaw, in degrees.
    /// </summary>
    public void SetSpriteYaw(float yaw)
    {
        if (m_rankSprite != null)
        {
            m_rankSprite.gameObject.transform.eulerAngles = new Vector3(90.0f, yaw, 0.0f);
        }
    }


    /// <summary>
    /// Sets m_lap one past the lap count, which makes HasFinishedRace true.
    /// </summary>
    public void ForfeitRace()
    {
        m_lap = RaceManager.LapCount + 1;
    }

    /// <summary>
    /// Resets per-race state, finds this car's pit point, and places the car with a fresh 30-span
    /// racing window. The safety car goes beside its garage and a qualifying car goes to grid slot
    /// 1. Any other car goes to the grid slot for its QualifyingRank, or to slot 1 when it is on a
    /// qualifying lap.
    /// </summary>
    public void InitRace( bool qualifying, bool doingQualifyingLap=false )
    {
        DebugForceRaceRank = 0;
        m_health = F1GameRules.Rules.DamageSetup.Health;
        m_retired = false;
        m_inGarage = false;
        m_tooLittleFuel = false;
        m_tooMuchFuel = false;
        m_tyreWarning = false;
        m_rainWarning = false;
        m_moveBackToPitsDelay = 0.0f;
        m_stuckTime = 0.0f;

        SetDrivingStyle(EDrivingStyle.Neutral);
        
        m_slowDownForCar = null;
        m_blockedByCar = null;
        m_carToBlock = null;
        m_carToBlockTime = 0.0f;

        // The race rank starts as the qualifying rank only for a real race start by a non-safety
        // car.
        if (!qualifying && !doingQualifyingLap && Type != ECarType.SafetyCar)
        {
            m_raceRank = QualifyingRank;
        }

        for (int i = 0; i < m_wheels.Length; ++i)
        {
            m_wheels[i].m_surface = WheelSurface.TrackDry;
        }

        for (int i = 0; i < m_breakdownFactors.Length; i++)
            m_breakdownFactors[i] = 1.0f;

        // −1 lets UpdateBreakdowns choose a failing component for the local player; −2 means the
        // car never breaks down.
        if (Type == ECarType.LocalPlayer)
        {
            m_breakdownComponentIndex = -1;
        }
        else
        {
            m_breakdownComponentIndex = -2; // never breakdown...
        }

        // Find local pit stop point...
        MyPitStopPoint = null;
        // Scans the track points in order for the first one of this car's pit stop type. The index
        // ends at that point's position. If no point matches, the index ends at the point count
        // and MyPitStopPoint stays null.
        MyPitStopPointIndex = 0;
        foreach ( AITrackPoint p in m_track.TrackPoints )
        {
            if ( p.Type == MyPitStopType )
            {
                MyPitStopPoint = p;
                break;
            }
            ++MyPitStopPointIndex;
        }

        // Place at start line...
        if (m_racingLine == null) m_racingLine = new RacingSpan[30];
        // Every branch zeroes the motion and places the passed spans one and two behind the first
        // window span, wrapping on the main loop. With a first span of 0 and 200 main-loop spans,
        // they become 199 and 198.
        if (Type == ECarType.SafetyCar)
        {
            // Special case pit stop point and some pit stop spans to queue near the garage...
            Vector3 pitDir = m_track.GetPointDir(MyPitStopPointIndex);
            Quaternion rot = Quaternion.LookRotation(pitDir, Vector3.up);
            Vector3 pos = Vector3.zero;
            if (m_track.PitGarageOnLeft)
            {
                pos = MyPitStopPoint.PositionLeft;
                // Shifts the car past the garage-side edge of the pit point by the edge-to-edge
                // vector scaled by kCarWidth.
                pos += (MyPitStopPoint.PositionLeft - MyPitStopPoint.PositionRight) * kCarWidth;
            }
            else
            {
                pos = MyPitStopPoint.PositionRight;
                pos += (MyPitStopPoint.PositionRight - MyPitStopPoint.PositionLeft) * kCarWidth;
            }
            m_position = new Vector2(pos.x, pos.z);
            // The heading comes from the rotation's y Euler angle in degrees, converted to the
            // radian yaw the physics uses.
            m_yaw = Mathf.Deg2Rad * rot.eulerAngles.y;
            transform.SetPositionAndRotation(pos, rot);
            m_velocity = Vector2.zero;
            m_momentum = Vector2.zero;
            m_yawVelocity = 0.0f;
            m_yawMomentum = 0.0f;

            int span = m_track.GetPointFirstSpan(MyPitStopPointIndex);

            m_passedLine.TrackSpan = (short)(((span - 1) + m_track.NumMainLoopSpans) % m_track.NumMainLoopSpans);
            m_passedPassedTrackSpan = (short)(((span - 2) + m_track.NumMainLoopSpans) % m_track.NumMainLoopSpans);

            for (int i = 0; i < m_racingLine.Length; ++i)
            {
                int trackSpan = span + i;
                // Window entries past the last span continue from the pit-lane end span: with 300
                // spans, entry 302 becomes pit-lane end + 2.
                if (trackSpan >= m_track.NumSpans)
                {
                    trackSpan = m_track.GetPitLaneEndSpan() + (trackSpan - m_track.NumSpans);
                }
                float maxSpeed = GetMaxSpeedForCorner(m_track.GetSpan(trackSpan).Radius);
                m_racingLine[i] = new RacingSpan()
                {
                    Line = m_track.GetSpanRacingLine(trackSpan),
                    TrackSpan = ((short)trackSpan),
                    MaxSpeed = maxSpeed,
                };
            }
        }
        else if (qualifying)
        {
            // On a single lap before the race...
            ShowSprites(true);
            Vector3 pos;
            Quaternion rot;
            m_track.GetGridPositionAndRotation(1, out pos, out rot);
            transform.SetPositionAndRotation(pos, rot);
            m_position = new Vector2(pos.x, pos.z);
            m_yaw = Mathf.Deg2Rad * rot.eulerAngles.y;
            m_velocity = Vector2.zero;
            m_momentum = Vector2.zero;
            m_yawVelocity = 0.0f;
            m_yawMomentum = 0.0f;

            int span = m_track.GetPointFirstSpan(0);

            m_passedLine.TrackSpan = (short)(((span - 1) + m_track.NumMainLoopSpans) % m_track.NumMainLoopSpans);
            m_passedPassedTrackSpan = (short)(((span - 2) + m_track.NumMainLoopSpans) % m_track.NumMainLoopSpans);

            for (int i = 0; i < m_racingLine.Length; ++i)
            {
                int trackSpan = span + i;
                if (trackSpan >= m_track.NumSpans)
                {
                    trackSpan = m_track.GetPitLaneEndSpan() + (trackSpan - m_track.NumSpans);
                }
                m_racingLine[i] = new RacingSpan()
                {
                    Line = m_track.GetSpanRacingLine(trackSpan),
                    TrackSpan = ((short)trackSpan),
                    MaxSpeed = GetMaxSpeedForCorner(m_track.GetSpan(trackSpan).Radius)
                };
            }
        }
        else
        {
            // Sprites are hidden for a race start but kept for a qualifying lap.
            if (!doingQualifyingLap)
                ShowSprites(false);
            // And everyone else behind them... Near start, not on run-up lane...
            Vector3 pos;
            Quaternion rot;

            if (doingQualifyingLap)
            {
                m_track.GetGridPositionAndRotation(1, out pos, out rot);
            }
            else
            {
                m_track.GetGridPositionAndRotation(QualifyingRank, out pos, out rot);
            }
            

            m_position = new Vector2(pos.x, pos.z);
            m_yaw = Mathf.Deg2Rad * rot.eulerAngles.y;
            transform.SetPositionAndRotation(pos, rot);
            m_velocity = Vector2.zero;
            m_momentum = Vector2.zero;
            m_yawVelocity = 0.0f;
            m_yawMomentum = 0.0f;

            // Searches from 25 spans before the end of the main loop for the first span the car
            // has not yet reached (distance not negative), stopping at the loop end. The modulo
            // then turns the loop end into span 0.
            int span = m_track.NumMainLoopSpans - 25;
            while (m_track.GetDistanceToSpan(span, m_position) < 0.0f && span < m_track.NumMainLoopSpans)
                span++;
            span = span % m_track.NumMainLoopSpans;

            m_passedLine.TrackSpan = (short)(((span - 1) + m_track.NumMainLoopSpans) % m_track.NumMainLoopSpans);
            m_passedPassedTrackSpan = (short)(((span - 2) + m_track.NumMainLoopSpans) % m_track.NumMainLoopSpans);

            for (int i = 0; i < m_racingLine.Length; ++i)
            {
                // Unlike the other branches, each entry's Line is the car's own lateral position
                // on that span, so the car starts on the line it is sitting on.
                int trackSpan = (span + i) % m_track.NumMainLoopSpans;
                m_racingLine[i] = new RacingSpan()
                {
                    Line = m_track.GetTimeOnSpan(trackSpan, m_position),
                    TrackSpan = ((short)trackSpan),
                    MaxSpeed = GetMaxSpeedForCorner(m_track.GetSpan(trackSpan).Radius)
                };
            }
        }

        // Resets the physics clock that UpdateTransforms uses to extrapolate the mesh.
        m_physTime = 0.0f;
    }

    /// <summary>
    /// Regenerates the whole window, starting with the span after the current first entry, using
    /// the same successor rules UpdateDriving uses when it appends. A span ending on a PitStart
    /// point, with a stop pending and the final lap not yet reached, jumps to the first pit-lane
    /// span, NumMainLoopSpans. The last span returns to the pit-lane end span, pit spans step up by
    /// one, and main-loop spans wrap. Each Line is the car's current lateral position on that span.
    /// </summary>
    void RebuildRacingLine()
    {
        int span = NextSpan;
        for (int i = 0; i < m_racingLine.Length; ++i)
        {
            AITrackPoint.EType endTpType = m_track.GetPointType(m_track.GetSpanEndTrackPoint(span));
            if (DoPitStop &&
                endTpType == AITrackPoint.EType.PitStart && 
                CurrentLap < RaceManager.LapCount)
            {
                span = m_track.NumMainLoopSpans;
            }
            else if (span == m_track.NumSpans - 1)
            {
                span = m_track.GetPitLaneEndSpan();
            }
            else if (span >= m_track.NumMainLoopSpans)
            {
                ++span;
            }
            else
            {
                span = (span + 1) % m_track.NumMainLoopSpans;
            }

            float line = m_track.GetTimeOnSpan(span, m_position);
            float maxSpeed = GetMaxSpeedForCorner(m_track.GetSpan(span).Radius);
            m_racingLine[i] = new RacingSpan()
            {
                Line = line,
                TrackSpan = ((short)span),
                MaxSpeed = maxSpeed
            };
        }
    }

    /// <summary>
    /// Parks the car 7 units to the garage side of its pit point, facing along the pit lane, and
    /// marks it as in the garage so the collision methods skip it. A car that has not finished also
    /// loses its lap count and track distance.
    /// </summary>
    public void MoveToGarage()
    {
        Vector3 pitDir = m_track.GetPointDir(MyPitStopPointIndex);
        m_position = new Vector2(MyPitStopPoint.Position.x, MyPitStopPoint.Position.z);
        Quaternion rot = Quaternion.LookRotation(pitDir, Vector3.up);
        m_yaw = Mathf.Deg2Rad * rot.eulerAngles.y;
        if (m_track.PitGarageOnLeft)
        {
            // The yaw is set first, so Right already points across the new heading.
            m_position -= 7.0f * Right;
        }
        else
        {
            m_position += 7.0f * Right;
        }
        transform.SetPositionAndRotation(new Vector3(m_position.x, MyPitStopPoint.Position.y, m_position.y), rot);
        m_inGarage = true;
        if (!HasFinishedRace())
        {
            m_lap = 0;
            m_trackDistance = 0f;
        }
    }

    /// <summary>
    /// Returns the race length (laps × track length) times a random factor from the rules.
    /// StartRace multiplies the result by each component's reliability factor, and UpdateBreakdowns
    /// fails a component once TrackDistance passes that value. For example, 50 laps × 5,000 × 0.8 ×
    /// a factor of 1.2 = 240,000.
    /// </summary>
    public float RandReliability( F1GameRulesData rules )
    {
        return RaceManager.LapCount * m_track.TrackDistance * UnityEngine.Random.Range(rules.Reliability.MinRandom, rules.Reliability.MaxRandom);
    }

    /// <summary>
    /// Resets the lap, time and pit counters, picks tyres for non-local cars, rolls component
    /// reliability and ranks the car. The safety car's pit timer is set to MaxValue so the car
    /// stays held. A car that has already passed span 0 starts at lap 1 instead of 0.
    /// </summary>
    public void StartRace()
    {
        m_lapTime = 0.0f;
        m_lastLapTime = 0.0f;
        m_raceTime = 0.0f;
        m_sectorTimes.Clear();

        m_lap = 0;
        m_numPitStops = 0;
        // Assigning through the property means a pending pit stop also rebuilds the span window.
        DoPitStop = false;
        m_didQualify = false;

        if (Type == ECarType.SafetyCar)
            m_doingPitStop = float.MaxValue;
        else
            m_doingPitStop = 0.0f;

        if (m_passedLine.TrackSpan == 0)
            m_lap = 1;

        TyreCondition = 1.0f;
        Fuel = 1.0f;

        UpdateRaceRank();

        // Choose tyres...
        if (Type != ECarType.LocalPlayer)
        {
            // Make decision about pitting in the AI...
            CurrentTyres = RaceManager.ChooseBestTyresForWeather(this, Type != ECarType.LocalPlayer);
        }


        // Breakdown profile, derived from design, car manufacture wear, current damage...
        F1GameRulesData rules = F1GameRules.Rules;

        // Reads the team's own loadout directly, so an Opponent's reliability comes from its own
        // car. UpdatePerformanceProfile, by contrast, uses the player's design for its speed
        // factors.
        TeamLoadout teamLoadout = SeriesList.Instance.GetTeamLoadout(Team);
        CarLoadout carLoadout = teamLoadout.Car;

        m_reliability[(int)EBreakdownComponentIndex.FrontWing] = carLoadout.FrontWingReliabilityFactor * RandReliability(rules);
        m_reliability[(int)EBreakdownComponentIndex.RearWing] = carLoadout.RearWingReliabilityFactor * RandReliability(rules);
        m_reliability[(int)EBreakdownComponentIndex.Suspension] = carLoadout.SuspensionReliabilityFactor * RandReliability(rules);
        m_reliability[(int)EBreakdownComponentIndex.Brakes] = carLoadout.BrakesReliabilityFactor * RandReliability(rules);
        m_reliability[(int)EBreakdownComponentIndex.Engine] = carLoadout.EngineReliabilityFactor * RandReliability(rules);
        m_reliability[(int)EBreakdownComponentIndex.Gearbox] = carLoadout.GearboxReliabilityFactor * RandReliability(rules);

        if (m_qualifyingTrail != null)
            m_qualifyingTrail.gameObject.SetActive(false);
    }

    public int MyDriverIndex => m_myDriverIndex;
    public int NumQualifyingRuns => m_numQualifyingRuns;
    public QualifyingRun GetQualifyingRun(int i)
    {
        return m_qualifyingRuns[i];
    }

    /// <summary>
    /// Restores the aero and gearing saved from the best qualifying lap. Entries still at None
    /// leave the current setup unchanged.
    /// </summary>
    public void SetBestLapTuningProfile()
    {
        if (m_bestLapAerodynamics != EAerodynamics.None)
        {
            CurrentAerodynamics = m_bestLapAerodynamics;
            CurrentAerodynamicsFactor = m_bestLapAerodynamicsFactor;
        }
        if (m_bestLapGearing != EGearing.None)
        {
            CurrentGearing = m_bestLapGearing;
            CurrentGearingFactor = m_bestLapGearingFactor;
        }
    }

    /// <summary>
    /// Copies another car's best-lap tyres, aero and gearing one field at a time, skipping any
    /// field still at None.
    /// </summary>
    public void CopyProfile(AICar otherCar)
    {
        if (otherCar.m_bestLapTyres != ETyreType.None)
        {
            CurrentTyres = otherCar.m_bestLapTyres;
        }

        if (otherCar.m_bestLapAerodynamics != EAerodynamics.None)
        {
            CurrentAerodynamics = otherCar.m_bestLapAerodynamics;
            CurrentAerodynamicsFactor = otherCar.m_bestLapAerodynamicsFactor;
        }

        if (otherCar.m_bestLapGearing != EGearing.None)
        {
            CurrentGearing = otherCar.m_bestLapGearing;
            CurrentGearingFactor = otherCar.m_bestLapGearingFactor;
        }
    }

    /// <summary>
    /// UpdateDriving calls this when the stop timer drops below 1 s. It applies the queued tyre,
    /// aero and gearing choices, resetting each to None, fits fresh tyres, restores health and
    /// repairs a broken component. A repaired car is set to −2, so it never breaks down again.
    /// </summary>
    public void SetPitStopProfile()
    {
        if (NextPitTyres != ETyreType.None)
        {
            CurrentTyres = NextPitTyres;
            NextPitTyres = ETyreType.None;
        }

        if (NextPitAerodynamics != EAerodynamics.None)
        {
            CurrentAerodynamics = NextPitAerodynamics;
            NextPitAerodynamics = EAerodynamics.None;
        }

        if (NextPitGearing != EGearing.None)
        {
            CurrentGearing = NextPitGearing;
            NextPitGearing = EGearing.None;
        }

        TyreCondition = 1.0f;

        m_health = F1GameRules.Rules.DamageSetup.Health;

        if (m_breakdownComponentIndex >= 0)
        {
            m_breakdownFactors[m_breakdownComponentIndex] = 1.0f;
            m_breakdownComponentIndex = -2; // never break down again...
        }

        ++m_numPitStops;

        if (Type == ECarType.LocalPlayer) ++RaceManager.PlayerStat_NumPitStops;
    }

    /// <summary>
    /// The sentinel value of 1000 lets the first real lap beat the stored times. The run count
    /// restarts, and the best-lap setup returns to neutral values.
    /// </summary>
    public void ResetBestLap()
    {
        m_lastLapTime = 0.0f;
        m_bestLapTime = 1000.0f;
        BestQualifyingLapTime = 1000.0f;
        m_bestLapTyres = ETyreType.Soft;
        m_bestLapAerodynamics = EAerodynamics.Neutral;
        m_bestLapAerodynamicsFactor = 0.5f;
        m_bestLapGearing = EGearing.Neutral;
        m_bestLapGearingFactor = 0.5f;
        m_numQualifyingRuns = 0;
    }

    public void SetNeutralProfile()
    {
        CurrentTyres = ETyreType.Soft;
        CurrentAerodynamics = EAerodynamics.Neutral;
        CurrentAerodynamicsFactor = 0.5f;
        CurrentGearing = EGearing.Neutral;
        CurrentGearingFactor = 0.5f;
        SetDrivingStyle(EDrivingStyle.Neutral);
    }

    /// <summary>
    /// Switches the race mode to Qualifying unless the mode is None, resets lap and run state, and
    /// places the car through InitRace's qualifying branch. Player cars in auto-qualifying run two
    /// laps and all others run one. Stored runs are kept only when the previous run finished.
    /// </summary>
    public void StartQualify()
    {
        if (RaceManager.GetRaceMode() != RaceManager.F1RaceMode.None)
        {
            RaceManager.SetRaceMode(RaceManager.F1RaceMode.Qualifying);
        }

        m_lapTime = 0.0f;
        m_lastLapTime = 0.0f;

        m_raceTime = 0.0f;
        m_sectorTimes.Clear();

        m_lap = 0;

        DoPitStop = false;

        if (Type == ECarType.SafetyCar)
            m_doingPitStop = float.MaxValue;
        else
            m_doingPitStop = 0.0f;

        if (m_autoQualifying && (Type == ECarType.LocalPlayer || Type == ECarType.RemotePlayer))
        {
            m_numQualifyingLaps = 2;
        }
        else
        {
            m_numQualifyingLaps = 1;
        }

        TyreCondition = 1.0f;
        Fuel = 1.0f;

        if (m_didQualify == false)
        {
            m_numQualifyingRuns = 0;
        }

        m_didQualify = false;

        InitRace(true, true);

        m_velocity = Vector2.zero;
        m_momentum = Vector2.zero;
    }

    /// <summary>
    /// A finished run stores its lap count, setup and last lap time at index m_numQualifyingRuns,
    /// which must be below five here, and marks the car as qualified.
    /// </summary>
    public void StopQualify(bool finishedRun=false)
    {
        m_moveBackToPitsDelay = 0.0f;
        if (finishedRun)
        {
            m_qualifyingRuns[m_numQualifyingRuns] = new QualifyingRun(m_numQualifyingLaps, CurrentTyres, CurrentAerodynamicsFactor, CurrentGearingFactor, LastLapTime);
            m_numQualifyingRuns++;
            m_didQualify = true;
        }
    }

    /// <summary>
    /// Shows the qualifying trail and flags auto-qualifying, which makes StartQualify give player
    /// cars two laps.
    /// </summary>
    public void SwitchToAutoQualifyingMode()
    {
        if (m_qualifyingTrail)
            m_qualifyingTrail.gameObject.SetActive(true);
        m_autoQualifying = true;
    }

    public int NumQualifyingLaps => m_numQualifyingLaps;
    
    /// <summary>
    /// With one qualifying lap this is true for laps 0 and 1. UpdateFromNetwork sets the lap to 2,
    /// which ends it.
    /// </summary>
    public bool IsOnQualifyingLap { get { return m_lap < (m_numQualifyingLaps + 1); } }

    /// <summary>
    /// Releases the track slot and drops the span window. With the window null, InPitLane returns
    /// false and UpdateTrackSpeedAndDistance reports zero.
    /// </summary>
    private void OnDisable()
    {
        if (m_track)
        {
            if (m_carIndex >= 0)
                m_track.UnregisterCar(m_carIndex);
            m_track = null;
        }
        m_carIndex = -1;
        m_racingLine = null;
    }

    /// <summary>
    /// Effective inverse mass at a contact point along normal n: 1/m + (r × n)²/I, because Dot(n,
    /// v) here reduces to rn². A longer lever arm across the normal raises the denominator and so
    /// lowers the impulse.
    /// </summary>
    float ComputeImpulseDenominator(Vector2 normal, Vector2 worldPos)
    {
        Vector2 ra = worldPos - m_position;
        float rn = Cross2d(ra, normal);
        Vector2 v = new Vector2(rn * ra.y, -ra.x * rn);
        return m_invMass + (m_invInertia * Vector2.Dot(normal, v));
    }

    /// <summary>
    /// Health drops with damage from car contacts and is restored at each pit stop. At zero or
    /// below, the car retires, tyre friction falls to 0.2 and the fire effect lights.
    /// </summary>
    float m_health;
    /// <summary>
    /// Seconds until damage can land again. RaceUpdate counts it down and clamps it at 0, the value
    /// TakeDamage tests for.
    /// </summary>
    float m_damageCooldown;

    private int m_numPitStops;

    /// <summary>
    /// A negative depth means a corner is inside the wall. If that point is still moving into the
    /// wall, an impulse of −v/d along the normal cancels the inward speed with no bounce. The car
    /// is then pushed out by the full depth along the normal.
    /// </summary>
    void HandleCollision(float depth, Vector2 normal, Vector2 worldPos)
    {
        if (depth < 0.0f)
        {
            //pen! compute lin velocity at current world pos!
            float v = Vector2.Dot(GetWorldVelocityAtWorldPos(worldPos), normal);
            if (v < 0.0f)
            {
                //collision! resolve with impulse...
                var d = ComputeImpulseDenominator(normal, worldPos);
                var j = (-v / d) * normal;
                ApplyWorldImpulseAtWorldPos(j, worldPos);

                // Impulses change only momentum, so the velocities are refreshed here before later
                // contacts in the same step read them.
                m_velocity = m_momentum * m_invMass;
                m_yawVelocity = m_yawMomentum * m_invInertia;
            }

            //resolve pen...
            m_position = m_position - (depth * normal);
        }
    }

    /// <summary>
    /// Damage lands only when the cooldown has reached 0, the damage (after the attack-mode scale)
    /// meets the threshold, and the contact lies ahead of the car's centre along Forward, so rear
    /// contacts never count. Each hit restarts the cooldown, and reaching 0 health retires the car
    /// once.
    /// </summary>
    void TakeDamage(float damage, Vector2 worldPos)
    {
        if (RaceManager.IsFTUE)
            return;

        if (CurrentDrivingStyle == EDrivingStyle.Attack)
        {
            damage *= F1GameRules.Rules.DamageSetup.AttackModeDamageScale;
        }
        if (Mathf.Approximately(m_damageCooldown, 0.0f) && damage >= F1GameRules.Rules.DamageSetup.MinDamageThreshold && Vector2.Dot(worldPos - m_position, Forward) > 0.0f)
        {
            Debug.LogFormat("[{0}] Take Damage: {1}", CarIndex, damage);

            m_health -= damage;
            m_damageCooldown = F1GameRules.Rules.DamageSetup.CooldownDuration;
            if (m_health <= 0.0f && !m_retired)
            {
                RaceManager.Commentary.PlayCommentary(ECommentId.CrashedOut, DriverName);
                RetireFromRace();
            }
            else if (m_health > 0.0f)
            {
                RaceManager.Commentary.PlayCommentary(ECommentId.TookDamage, DriverName);
            }
        }
    }

    /// <summary>
    /// Resolves a contact between two cars symmetrically. The relative normal speed is reduced by a
    /// shared impulse applied as +j to one car and −j to the other, both cars take the same damage,
    /// and each is moved half the penetration apart.
    /// </summary>
    void HandleCarCollision(AICar otherCar, float depth, Vector2 normal, Vector2 worldPos)
    {
        if (depth < 0.0f)
        {
            //pen! compute lin velocity at current world pos!
            float v = Vector2.Dot(GetWorldVelocityAtWorldPos(worldPos) - otherCar.GetWorldVelocityAtWorldPos(worldPos), normal);
            if (v < 0.0f)
            {
                //collision! resolve with impulse...
                var d = 2.0f * (ComputeImpulseDenominator(normal, worldPos) + otherCar.ComputeImpulseDenominator(normal, worldPos));
                var j = (-v / d) * normal;
                float dmg = F1GameRules.Rules.DamageSetup.ImpactDamageScale / d;

                TakeDamage(dmg, worldPos);
                otherCar.TakeDamage(dmg, worldPos);

                ApplyWorldImpulseAtWorldPos(j, worldPos);
                otherCar.ApplyWorldImpulseAtWorldPos(-j, worldPos);

                m_velocity = m_momentum * m_invMass;
                m_yawVelocity = m_yawMomentum * m_invInertia;
                otherCar.m_velocity = otherCar.m_momentum * otherCar.m_invMass;
                otherCar.m_yawVelocity = otherCar.m_yawMomentum * otherCar.m_invInertia;
            }

            //resolve pen...
            m_position = m_position - (0.5f * depth * normal);
            otherCar.m_position = otherCar.m_position + (0.5f * depth * normal);
        }
    }

    /// <summary>
    /// Builds the force the wheel wants: a sideways part opposing the wheel's lateral velocity
    /// (scaled by the whole car mass) plus the drive or brake force along the wheel. If the force
    /// exceeds grip, it is scaled down to the grip limit and the excess is returned as skid. For
    /// example, a force of 12,000 against a grip of 10,000 is scaled by 10/12 and returns 2,000.
    /// </summary>
    float ApplyTyreForces(Vector2 wheelPosLocal, float grip, float driveForce, bool steer)
    {
        Vector2 wheelPos = LocalPosToWorld(wheelPosLocal);
        Vector2 wheelVel = GetWorldVelocityAtWorldPos(wheelPos);

        Vector2 forward = steer ? ForwardSteered : Forward; //wheel contact dir 
        Vector2 right = steer ? RightSteered : Right; //wheel lateral dir

        Vector2 force = (Vector2.Dot(wheelVel * -m_mass, right) * right) + (driveForce * forward);

        float slipMagnitude = 0.0f;
        float wheelForceMag = force.magnitude;
        float maxGrip = grip;

        if (wheelForceMag > maxGrip)
        {
            float wheelForceExcess = wheelForceMag - maxGrip;

            slipMagnitude = wheelForceExcess;

            force = force * (maxGrip / wheelForceMag);
        }
        ApplyWorldForceAtWorldPos(force, wheelPos);

        return slipMagnitude;
    }

    /// <summary>
    /// Returns the aero load ½·Cl·scale·factor·v² plus the car's weight, m·9.8. At v = 50 with a
    /// scale of 1: 0.5 × 1.8 × 2500 + 700 × 9.8 = 2250 + 6860 = 9110. Both callers pass a factor of
    /// 1.
    /// </summary>
    public float CalculateDownforce(float speedSqr, float factor)
    {
        float lift = kCoefficientOfLift * m_downForceScale * factor;
        return 0.5f * lift * speedSqr + m_mass * 9.8f;
    }

    /// <summary>
    /// Finds the 100 kph band that contains the speed and returns 100 kph in m/s divided by that
    /// band's time times the drag scale. For example, 30 m/s is 108 kph, which is the band from
    /// entry 1 to entry 2; with entries 2.4 and 4.4 and a drag of 1, the result is 27.78 / 2 ≈
    /// 13.9. The clamp at 399 keeps index1 at 4 or below.
    /// </summary>
    public float GetMaxAcceleration(float startSpeed)
    {
        float kph = Mathf.Clamp(startSpeed * 3.6f, 0.0f, 399.0f);
        int index0 = Mathf.FloorToInt(kph * 0.01f);
        int index1 = index0 + 1;
        return (100.0f / 3.6f) / ((m_accelSpeedTime[index1] - m_accelSpeedTime[index0]) * m_dragScale);
    }

    /// <summary>
    /// Uses the same band lookup for braking, but the drag scale divides the band time, so more
    /// drag gives stronger deceleration. A band time of 1 with a drag of 1.2 gives 27.78 × 1.2 ≈
    /// 33.3.
    /// </summary>
    public float GetMaxDeceleration(float startSpeed)
    {
        float kph = Mathf.Clamp(startSpeed * 3.6f, 0.0f, 399.0f);
        int index0 = Mathf.FloorToInt(kph * 0.01f);
        int index1 = index0 + 1;
        return (100.0f / 3.6f) / ((m_decelSpeedTime[index1] - m_decelSpeedTime[index0]) / m_dragScale);
    }

    /// <summary>
    /// Returns the friction for one wheel. In the pit lane it is a fixed 1, and with no health left
    /// it is 0.2. Otherwise it is the tyre compound's value for that wheel's surface times the Grip
    /// component, the driving-style scale and the track-temperature scale. Surfaces not listed use
    /// the grass value.
    /// </summary>
    public float GetTyreFriction(int wheel)
    {
        F1GameRulesData rules = F1GameRules.Rules;

        if (InPitLane)
            return 1.0f;
        
        if (m_health <= 0.0f)
        {
            return 0.2f;
        }

        float friction = 0.0f;
        float componentScale = GetCarComponentGripScale();
        float drivingStyle = rules.DrivingStyleGripScale.GetValueForDrivingStyle(CurrentDrivingStyle);
        float temp = rules.TemperatureGripScale.Evaluate(RaceManager.Weather.CurrentTemperatureNormalisedToGlobal);

        switch (m_wheels[wheel].m_surface)
        {
            case WheelSurface.TrackDry:
                friction = rules.TyreFrictionTrackDry.GetValueForTyreType(CurrentTyres);
                break;
            case WheelSurface.TrackDamp:
                friction = rules.TyreFrictionTrackDamp.GetValueForTyreType(CurrentTyres);
                break;
            case WheelSurface.TrackWet:
                friction = rules.TyreFrictionTrackWet.GetValueForTyreType(CurrentTyres);
                break;
            case WheelSurface.Gravel:
                friction = rules.TyreFrictionGravel.GetValueForTyreType(CurrentTyres);
                break;
            default: // WheelSurface.Grass
                friction = rules.TyreFrictionGrass.GetValueForTyreType(CurrentTyres);
                break;
        }

        return friction * componentScale * drivingStyle * temp;
    }

    /// <summary>
    /// The car counts as off track or skidding when any wheel is on gravel or has a skid (the grip
    /// excess from ApplyTyreForces) above 2500.
    /// </summary>
    protected bool IsOffTrackOrSkidding()
    {
        foreach (Wheel wheel in m_wheels)
        {
            if (wheel.m_surface == WheelSurface.Gravel || wheel.m_skid > 2500.0f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the performance profile while a RaceManager exists. It also counts down the
    /// return-to-pits delay, and when the delay ends it re-places the car as a qualifying start.
    /// Effects run only in real-time mode.
    /// </summary>
    public void Update()
    {
        if (RaceManager.HasInstance)
        {
            UpdatePerformanceProfile();
        }

        if (m_moveBackToPitsDelay > 0.0f)
        {
            m_moveBackToPitsDelay -= Time.deltaTime;
            if (m_moveBackToPitsDelay <= 0.0f)
            {
                m_moveBackToPitsDelay = 0.0f;
                InitRace(true, true);
            }
        }

        if (RaceManager.GetRaceMode() == RaceManager.F1RaceMode.RealTime)
        {
            UpdateVfx(Time.deltaTime);
        }
    }

    /// <summary>
    /// Each effect is started or stopped only when its state changes. Smoke and the trail stay on
    /// for 0.25 s after the last off-track or skidding frame. Being in the pit lane, or being
    /// retired with the removal delay run out, suppresses smoke, boost, fire and trail, but not
    /// sparks or safety lights. Sparks show while a component is broken, and the safety lights
    /// while the car moves faster than 2.
    /// </summary>
    void UpdateVfx(float dt)
    {
        bool suppressVfx = InPitLane || (m_retired && m_retiredRemoveDelay == 0);

        if (IsOffTrackOrSkidding())
        {
            m_smokeTime = 0.25f;
        }
        else
        {
            m_smokeTime = Mathf.Max(0.0f, m_smokeTime - dt);
        }

        // Boost in attack mode...
        if (m_boostVfx)
        {
            if (CurrentDrivingStyle == EDrivingStyle.Attack && !suppressVfx)
            {
                if (!m_boostVfx.isPlaying)
                {
                    m_boostVfx.Play();
                }
            }
            else
            {
                if (m_boostVfx.isPlaying)
                {
                    m_boostVfx.Stop();
                }
            }
        }

        if (m_smokeVfx)
        {
            if (m_smokeTime > 0.0f && !suppressVfx)
            {
                if (!m_smokeVfx.isPlaying)
                {
                    m_smokeVfx.Play();
                }
            }
            else
            {
                if (m_smokeVfx.isPlaying)
                {
                    m_smokeVfx.Stop();
                }
            }
        }

        if (m_fireVfx)
        {
            if (m_health <= 0.0f && !suppressVfx)
            {
                if (!m_fireVfx.isPlaying)
                {
                    m_fireVfx.Play();
                }
            }
            else
            {
                if (m_fireVfx.isPlaying)
                {
                    m_fireVfx.Stop();
                }
            }
        }

        if (m_trail)
        {
            m_trail.enabled = ((m_smokeTime > 0.0f) && !suppressVfx);
        }

        if (m_sparkVfx)
        {
            if (m_breakdownComponentIndex >= 0)
            {
                if (!m_sparkVfx.isPlaying)
                {
                    m_sparkVfx.Play();
                }
            }
            else
            {
                if (m_sparkVfx.isPlaying)
                {
                    m_sparkVfx.Stop();
                }
            }
        }

        if (m_safetyLightsVfx)
        {
            if (m_velocity.magnitude > 2.0f)
            {
                if (!m_safetyLightsVfx.isPlaying)
                {
                    m_safetyLightsVfx.Play();
                }
            }
            else
            {
                if (m_safetyLightsVfx.isPlaying)
                {
                    m_safetyLightsVfx.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Clears the accumulators, applies the four tyre forces from the current throttle, brake and
    /// steering, and integrates them into momentum and velocity. Position changes only in
    /// UpdatePhysicsB.
    /// </summary>
    public void UpdatePhysicsA(float dt)
    {
        // Accumulates simulated time; UpdateTransforms subtracts the frame time from it to
        // extrapolate the mesh.
        m_physTime += dt;

        //integrates forces!
        float speedSqr = m_velocity.sqrMagnitude;
        float speed = 0.0f;
        if (speedSqr > 0)
        {
            speed = Mathf.Sqrt(speedSqr);
        }

        float downForce = CalculateDownforce(speedSqr, 1.0f); // Using always on full it seems in all cases...

        m_acceleration = Vector2.zero;
        m_yawAcceleration = 0.0f;

        // A car held by a pit stop or in the garage loses all momentum and receives no tyre
        // forces.
        if (m_hardStop)
        {
            m_momentum = Vector2.zero;
            m_yawMomentum = 0.0f;
        }
        else
        {
            float driveForce = m_accelerator * GetMaxAcceleration(speed) * m_mass;
            // The braking force points backwards and is split 25% to each wheel; the drive force
            // goes 50% to each rear wheel. Each wheel's grip limit is its friction times the full
            // downforce with the 1.25 boost applied, not a quarter of it.
            float maxBrakingForce = -(m_brake * GetMaxDeceleration(speed) * m_mass);
            downForce *= 1.25f; // This is a convenient place for this... Just scaling up grip...

            m_wheels[0].m_skid = ApplyTyreForces(Vector3dTo2d(m_wheels[0].m_bindPos), GetTyreFriction(0) * downForce, 0.0f + maxBrakingForce * 0.25f, true);
            m_wheels[1].m_skid = ApplyTyreForces(Vector3dTo2d(m_wheels[1].m_bindPos), GetTyreFriction(1) * downForce, 0.0f + maxBrakingForce * 0.25f, true);
            m_wheels[2].m_skid = ApplyTyreForces(Vector3dTo2d(m_wheels[2].m_bindPos), GetTyreFriction(2) * downForce, driveForce * 0.5f + maxBrakingForce * 0.25f, false);
            m_wheels[3].m_skid = ApplyTyreForces(Vector3dTo2d(m_wheels[3].m_bindPos), GetTyreFriction(3) * downForce, driveForce * 0.5f + maxBrakingForce * 0.25f, false);
        }

        //integrate...
        m_momentum = m_momentum + (dt * m_acceleration);
        m_yawMomentum = m_yawMomentum + (dt * m_yawAcceleration);

        // Semi-implicit Euler integration: momentum is updated first, velocity is derived from it,
        // and UpdatePhysicsB then moves the position using the new velocity.
        m_velocity = m_momentum * m_invMass;
        m_yawVelocity = m_yawMomentum * m_invInertia;
    }

    /// <summary>
    /// Tests each car corner against the left and right walls, each interpolated between the two
    /// spans around that corner. HandleCollision resolves any corner that is past a wall.
    /// </summary>
    public void CollideWithTrack()
    {
        //contacts & contraints
        if (m_inGarage)
            return;

        for (int i = 0; i < 4; ++i)
        {
            Vector2 cp = GetWorldCorner(i);
            int span0, span1;
            float segFrac = GetSpanDataForPointOnCar(cp, out span0, out span1);

            Plane2d lt = Plane2d.Lerp(m_track.GetSpan(span0).GetWallLeft(m_track), m_track.GetSpan(span1).GetWallLeft(m_track), segFrac);
            Plane2d rt = Plane2d.Lerp(m_track.GetSpan(span0).GetWallRight(m_track), m_track.GetSpan(span1).GetWallRight(m_track), segFrac);

            HandleCollision(lt.PointDistance(cp), lt.Normal, cp);

            HandleCollision(rt.PointDistance(cp), rt.Normal, cp);
        }
    }

    /// <summary>
    /// Returns a bitmask of the cars registered on the next span and the passed span, where bit i
    /// is car index i. A car in the garage reports none.
    /// </summary>
    public UInt32 GetOverlapCars()
    {
        if (m_inGarage)
            return 0;

        UInt32 cars = m_track.GetSpanCars(m_racingLine[0].TrackSpan);
        if (m_passedLine.TrackSpan >= 0)
            cars |= m_track.GetSpanCars(m_passedLine.TrackSpan);

        return cars;
    }

    /// <summary>
    /// Box-against-box test by separating axes, using the four face planes of each car's box, with
    /// one car's corners tested in the other car's local space. An axis with no corner inside
    /// proves a gap and ends the test. Among the overlapping axes, it keeps the shallowest
    /// penetration and passes its depth, normal and contact corner to HandleCarCollision. It is
    /// skipped for a car in the garage and when both cars are in the pit lane.
    /// </summary>
    public void CollideWithCar(AICar otherCar)
    {
        if (m_inGarage || (otherCar.InPitLane && InPitLane))
            return;

        //perform SAT!

        //cache world corners...
        for (int i = 0; i < 4; ++i)
        {
            cornerWorld[i] = GetWorldCorner(i);
            cornerLocal[i] = otherCar.WorldPosToLocal(cornerWorld[i]);
        }

        float minPen = float.MinValue;
        Vector2 penNormalWorld = new Vector2();
        Vector2 penPosWorld = new Vector2();

        //local face axes...
        foreach (Plane2d axis in carBoxPlanes)
        {
            // deepest stays 0 when no corner is inside this face, and the check below treats that
            // as a separating axis.
            float deepest = 0.0f;
            int deepestIter = -1;
            for (int i = 0; i < 4; ++i)
            {
                float pen = axis.PointDistance(cornerLocal[i]);
                if (pen < deepest)
                {
                    deepest = pen;
                    deepestIter = i;
                }
            }

            // minPen starts at MinValue and only rises, so it ends at the least negative
            // penetration over all axes; for example, −0.3 wins over −1.1.
            if (deepest <= minPen)
                continue;

            if (deepest >= 0.0f)
            {
                //sep axis found! early out!
                return;
            }
            else
            {
                minPen = deepest;
                penPosWorld = cornerWorld[deepestIter];
                // The face normals are in the other car's frame, so they are turned into world
                // space.
                penNormalWorld = otherCar.LocalVectorToWorld(axis.Normal);
            }
        }

        //cache world corners...
        for (int i = 0; i < 4; ++i)
        {
            // The second pass swaps roles and tests the other car's corners against this car's
            // faces.
            cornerWorld[i] = otherCar.GetWorldCorner(i);
            cornerLocal[i] = WorldPosToLocal(cornerWorld[i]);
        }

        //local face axes...
        foreach (Plane2d axis in carBoxPlanes)
        {
            float deepest = 0.0f;
            int deepestIter = -1;
            for (int i = 0; i < 4; ++i)
            {
                float pen = axis.PointDistance(cornerLocal[i]);
                if (pen < deepest)
                {
                    deepest = pen;
                    deepestIter = i;
                }
            }

            if (deepest <= minPen)
                continue;

            if (deepest >= 0.0f)
            {
                //sep axis found! early out!
                return;
            }
            else
            {
                minPen = deepest;
                penPosWorld = cornerWorld[deepestIter];
                // The normal is negated so that both passes give a normal pointing the same way
                // relative to the pair.
                penNormalWorld = LocalVectorToWorld(-axis.Normal);
            }
        }

        HandleCarCollision(otherCar, minPen, penNormalWorld, penPosWorld);
    }

    /// <summary>
    /// Moves the car by its velocity and yaw rate for dt, wraps the yaw, and then refreshes track
    /// distance and speed from the new position. For example, a yaw of 200° becomes (380 % 360) −
    /// 180 = −160°.
    /// </summary>
    public void UpdatePhysicsB(float dt)
    {
        m_position = m_position + (dt * m_velocity);
        m_yaw = m_yaw + (dt * m_yawVelocity);

        //keep yaw sane...
        m_yaw = ((m_yaw * (180.0f / Mathf.PI) + 180.0f) % 360.0f - 180.0f) * (Mathf.PI / 180.0f);

        UpdateTrackSpeedAndDistance();
    }

    /// <summary>
    /// Walks the window from the car's position. At each span it takes the distance
    /// GetDistanceToSpan reports from the current point, until the look-ahead runs out inside a
    /// segment. It then returns the point that far along the straight segment toward that span's
    /// line position. A look-ahead under 10 is raised to 10, and if the window is shorter than the
    /// look-ahead, the last span's point is returned.
    /// </summary>
    Vector2 GetSteeringTargetPos(float lookAhead)
    {
        if (lookAhead < 10.0f)
            lookAhead = 10.0f;
        Vector2 pos = m_position;
        foreach (var rs in m_racingLine)
        {
            var span = rs.TrackSpan;
            float len = m_track.GetDistanceToSpan(span, pos);
            Vector2 nextPos = m_track.GetSpanPosition2d(span, rs.Line);
            if (lookAhead >= len)
            {
                lookAhead -= len;
            }
            else
            {
                //found span...
                float seglerp = lookAhead / len;
                return Vector2.Lerp(pos, nextPos, seglerp);
            }
            pos = nextPos;
        }
        return pos;
    }

    /// <summary>
    /// Debug line showing the force that would cancel the wheel's sideways velocity, drawn 20 times
    /// its length.
    /// </summary>
    void DrawWheelGizmos(Vector2 wheelPosLocal, bool steer, Vector3 bias)
    {
        Vector2 wheelPos = LocalPosToWorld(wheelPosLocal);
        Vector2 wheelVel = GetWorldVelocityAtWorldPos(wheelPos);

        Vector2 right = steer ? RightSteered : Right; //wheel lateral dir
        float fr = Vector2.Dot(wheelVel, right);
        Vector2 force = -1.0f * fr * right;

        Gizmos.DrawLine(Vector2dTo3d(wheelPos) + bias, Vector2dTo3d(wheelPos + 20.0f * force) + bias);
    }

    /// <summary>
    /// Draws the blocking target sphere when m_blockingLine is between 0 and 1, then the car box,
    /// then the window's line in the team colour.
    /// </summary>
    void OnDrawGizmos()
    {
        if (m_track != null && m_racingLine != null && m_blockingLine >= 0.0f && m_blockingLine <= 1.0f)
        {
            Gizmos.color = Color.magenta;
            Vector3 p = m_track.GetSpanPosition(m_racingLine[0].TrackSpan, m_blockingLine);
            Gizmos.DrawSphere(p, 2.0f);
        }

        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.up * 0.3f, new Vector3(kCarWidth, 0.6f, kCarLength));

        if (m_track != null && m_racingLine != null && m_racingLine.Length > 0)
        {
            Gizmos.matrix = Matrix4x4.identity;
            Vector3 bias = new Vector3(0.0f, 0.5f, 0.0f);

            Gizmos.color = Palette.Instance.TeamColors[(int)Team];

            Vector2 lastPos = m_track.GetSpanPosition2d(m_racingLine[0].TrackSpan, m_racingLine[0].Line);
            for (int i = 1; i < m_racingLine.Length; i++)
            {
                Vector2 pos = m_track.GetSpanPosition2d(m_racingLine[i].TrackSpan, m_racingLine[i].Line);
                Gizmos.DrawLine(Vector2dTo3d(lastPos) + bias, Vector2dTo3d(pos) + bias);

                lastPos = pos;
            }
        }
    }

    /// <summary>
    /// Debug view for the selected car: the steering target, the steered heading, the body normal
    /// from the wheel positions, the brake state, the wall normals of the next span, the car being
    /// slowed for, the blocked lane slots and the wheel positions.
    /// </summary>
    void OnDrawGizmosSelected()
    {       
        if (m_track == null || m_racingLine == null)
            return;

        var t = this.gameObject.transform;

        var target = GetSteeringTargetPos(m_velocity.magnitude * kSteeringLookAheadScale);

        Gizmos.color = new Color(1.0f, 1.0f, 0.0f);
        Gizmos.DrawSphere(new Vector3(target.x, 1.0f, target.y), 1.0f);

        Vector3 lineBias = new Vector3(0.0f, 1.0f, 0.0f);
        Gizmos.DrawLine(t.position + lineBias, t.position + lineBias + 10.0f * Vector2dTo3d(ForwardSteered) );

        Vector3 n = Vector3.Cross(
            m_wheels[2].m_posWorld - m_wheels[0].m_posWorld,
            m_wheels[1].m_posWorld - m_wheels[0].m_posWorld) +
            Vector3.Cross(m_wheels[1].m_posWorld - m_wheels[3].m_posWorld,
            m_wheels[2].m_posWorld - m_wheels[3].m_posWorld);
        n.Normalize();

        Gizmos.DrawLine(t.position, t.position + 5.0f * n);

        if (m_brake > 0.0f)
            Gizmos.color = new Color(1.0f, 0.0f, 0.0f);
        else
            Gizmos.color = new Color(0.0f, 1.0f, 0.0f);
        Gizmos.matrix = CarWorldMatrix;
        Gizmos.DrawWireCube(new Vector3(0.0f, 0.7f, 0.0f), new Vector3(kCarWidth, 1.0f, kCarLength));
        Gizmos.matrix = Matrix4x4.identity;

        AITrack.Span spanStruct = m_track.GetSpan(m_racingLine[0].TrackSpan);
        Plane2d l = spanStruct.GetWallLeft(m_track);
        float l_pd = l.PointDistance(m_position);
        Vector3 l_p = Vector2dTo3d(m_position - (l_pd * l.Normal) );
        Gizmos.DrawLine(l_p + lineBias, l_p + Vector2dTo3d(l.Normal) + lineBias);

        Plane2d r = spanStruct.GetWallRight(m_track);
        float r_pd = r.PointDistance(m_position);
        Vector3 r_p = Vector2dTo3d(m_position - (r_pd * r.Normal));
        Gizmos.DrawLine(r_p + lineBias, r_p + Vector2dTo3d(r.Normal) + lineBias);

        if (m_slowDownForCar != null)
        {
            Gizmos.color = new Color(1.0f, 0.0f, 0.0f);
            Gizmos.matrix = m_slowDownForCar.CarWorldMatrix;
            Gizmos.DrawWireCube(new Vector3(0.0f, 0.7f, 0.0f), new Vector3(kCarWidth, 1.0f, kCarLength));
            Gizmos.matrix = Matrix4x4.identity;
        }

        Gizmos.color = new Color(1.0f, 1.0f, 1.0f);
        foreach (var rs in m_racingLine)
        {
            if (!rs.Blocked.IsClear)
            {
                AITrack.Span span = m_track.GetSpan(rs.TrackSpan);

                // Each of the Count slots covers 1/Count of the span width, and each occupied slot
                // is drawn as a segment across the span.
                float s = 1.0f / rs.Blocked.Count;
                float offset = 0.0f;
                for (int i = 0; i < rs.Blocked.Count; ++i)
                {
                    if (rs.Blocked[i] >= 0)
                        Gizmos.DrawLine(Vector3.Lerp(span.Left, span.Right, offset) + lineBias, Vector3.Lerp(span.Left, span.Right, offset + s) + lineBias);

                    offset += s;
                }
            }
        }

        Gizmos.color = new Color(0.0f, 1.0f, 1.0f);
        for (int i = 0; i < 4; ++i)
        {
            Gizmos.DrawSphere(m_wheels[i].m_posWorld, 1.0f);
        }
    }

    /// <summary>
    /// True when the next span ends at a pit-lane track point; false when there is no window.
    /// </summary>
    public bool InPitLane
    {
        get
        {
            if (m_racingLine == null)
            {
                return false;
            }
            else
            {
                return m_track.TrackPoints[m_track.GetSpanEndTrackPoint(m_racingLine[0].TrackSpan)].IsPitLane;
            }
        }
    }

    /// <summary>
    /// True if any window span ends at a pit-lane point, so this also detects a pit entry up to 30
    /// spans ahead.
    /// </summary>
    public bool InOrHeadingForPitLane
    {
        get
        {
            for ( int i = 0; i < m_racingLine.Length; ++i )
            {
                if (m_track.TrackPoints[m_track.GetSpanEndTrackPoint(m_racingLine[i].TrackSpan)].IsPitLane)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns the gap along the circuit to another car, positive when that car is ahead. Outside
    /// the pit lane the lap difference is removed, so cars compare by position on the lap. For
    /// example, with this car on lap 2 at 5,100 and the other on lap 1 at 200, on a 5,000 track,
    /// the result is 200 − 5,100 + 5,000 = 100 ahead.
    /// </summary>
    public float GetTrackDistToOtherCar( AICar otherCar )
    {
        float dist = otherCar.TrackDistance - TrackDistance;
        if (!InPitLane)
        {
            dist -= (otherCar.CurrentLap - CurrentLap) * m_track.TrackDistance;
        }
        return dist;
    }

    /// <summary>
    /// Fills each window span's Blocked slots with the indices of cars that block lanes there. It
    /// checks the cars on the span plus cars flagged as likely to be reached soon, and for those it
    /// uses their own window lines on later spans. It also sets m_blockedByCar when this car should
    /// queue, asks the car ahead to pull over or wait in its pit box, and marks spans near this
    /// car's stop as the pit garage.
    /// </summary>
    public void UpdateObstacles()
    {
        bool inPitLane = InPitLane;

        // One entry per possible car index, matching the 32-bit masks; −1 means that car is not
        // being followed along its own window.
        for (int i = 0; i < 32; ++i)
        {
            openCarRacingLineIndex[i] = -1;
        }

        UInt32 mightBlockCars = 0;

        m_blockedByCar = null;

        for (int i = 0; i < m_racingLine.Length; ++i)
        {
            RacingSpan rs = m_racingLine[i];
            SpanBlockers blockers = new SpanBlockers();
            AITrack.Span span = m_track.GetSpan(rs.TrackSpan);

            // Need to special case pit garages, as they will ultimately become blockers...
            if (m_track.IsSpanWithinRangeOf(rs.TrackSpan, MyPitStopPoint))
            {
                // Garage spans near this car's pit point become a special blocker covering every
                // slot, which AvoidObstacles turns into a steer into the box.
                blockers.IsPitGarage = true;
            }
            else
            {
                int carIndex = 0;
                UInt32 cars = span.Cars | mightBlockCars;
                // Walks the mask one bit at a time; bit k is car index k.
                for (; cars != 0; cars >>= 1, ++carIndex)
                {
                    if (carIndex == m_carIndex)
                        continue;

                    if ((cars & 1) == 0)
                        continue;

                    AICar otherCar = m_track.GetCar(carIndex);

                    float extraDist = GetTrackDistToOtherCar(otherCar);

                    // Positive when this car is closing on the other car.
                    float speedError = TrackSpeed - otherCar.TrackSpeed;
                    float maxAvoidDrivingTime = 2.0f;
                    bool mightBlock = false;

                    float minBlockRaceLine = float.MaxValue;
                    float maxBlockRaceLine = float.MinValue;
                    bool skipBlock = false;

                    // The distances below are multiples of 6, the car length: 0.9 × 6 = 5.4
                    // outside the pit lane and 24 in it.
                    float safeDist = 0.9f;

                    if (InPitLane)
                    {
                        // Be generous if we are heading for the pit...
                        maxAvoidDrivingTime = 4.0f;
                        safeDist = 4.0f;
                    }

                    // Cars more than 1.5 behind are ignored. The car being slowed for is dropped
                    // once it is more than 24 ahead. A car within safeDist on either side is
                    // blocked at its actual corners. A car farther away counts only if this car
                    // reaches it within the avoid time: 20 ahead and closing at 10 gives (20 − 6)
                    // / 10 = 1.4 s, which is inside 2 s.
                    if (extraDist < -1.5f)
                    {
                        // They are too far behind, don't care...
                        continue;
                    }
                    else if (otherCar == m_slowDownForCar)
                    {
                        if (InPitLane && m_doingPitStop == 0)
                        {
                            // Setting m_pitWait on the car ahead holds it in its pit box. When its
                            // stop timer ends, UpdateDriving restarts the timer from m_pitWait,
                            // and RaceUpdate decays m_pitWait each step.
                            otherCar.m_pitWait = 0.1f; // we are waiting behind someone else...
                        }

                        // Wait behind this car until it's gone...
                        if (extraDist > 4.0f * 6.0f)
                        {
                            continue;
                        }
                    }
                    else if (Mathf.Abs(extraDist) < (safeDist * 6.0f))
                    {
                        // Watch out, someone is about to block us...
                        if (InPitLane && m_doingPitStop == 0)
                        {
                            otherCar.m_pitWait = 0.1f; // we are waiting behind someone else...
                        }
                    }
                    else
                    {
                        if (speedError <= 0.0f)
                            continue;

                        float drivingTime = (extraDist - 6.0f) / speedError;
                        
                        // Calculate how long the other car will be within our proximity...
                        if (drivingTime > maxAvoidDrivingTime)
                            continue;

                        // See if we are close to other car - if so then calculate how much
                        // we will need to reach their line shortly to block...

                        if (!otherCar.HasRetired)
                        {
                            // Only a likely blocker that has not retired is carried forward to
                            // later spans.
                            mightBlock = true;
                        }

                        // In the pit lane, a car ahead that is not stopping blocks the whole
                        // width, so this car queues behind it.
                        if (InPitLane)
                        {
                            if (otherCar.m_doingPitStop == 0.0f)
                            {
                                skipBlock = true;
                            }

                            if (m_doingPitStop == 0.0f)
                            {
                                otherCar.m_pitWait = 0.1f; // we are waiting behind someone else...
                            }
                        }
                        else if (otherCar.Team == Team
                            && otherCar.CurrentTeamOrders == ETeamOrders.AllowPast)
                        {
                            // A teammate with AllowPast moves aside when this car would reach it
                            // within one second.
                            if (drivingTime < 1.0f)
                            {
                                otherCar.m_pullOver = 2.0f;
                            }
                        }
                        else if ((speedError < (GetDriverOvertakingSpeedDelta()) && CurrentDrivingStyle != EDrivingStyle.Attack)
                            || (otherCar.Team == Team
                                && CurrentTeamOrders == ETeamOrders.AllowPast))
                        {
                            // When this car closes too slowly to pass (and is not attacking), or
                            // is ordered to let a teammate through, it queues behind the other
                            // car, which then blocks every slot.
                            m_blockedByCar = otherCar;
                            skipBlock = true;
                        }
                    }

                    // Safety car special cases...
                    if (RaceManager.IsSafetyCarActive && !otherCar.InPitLane)
                    {
                        // While the safety car is out, every car ahead on track blocks the whole
                        // width, so no one overtakes.
                        skipBlock = true;
                    }

                    UInt32 carBit = 1U << otherCar.m_carIndex;

                    // Measures lateral position across the span by projecting from the left edge
                    // onto the left-to-right direction. The result is later divided by the width,
                    // so 0 is the left edge and 1 the right.
                    Vector2 sc = span.Left2d;
                    float sn = 1.0f / (span.Right2d - span.Left2d).magnitude;
                    Vector2 tangent = ((span.Right2d - span.Left2d) * sn);

                    // A car already being followed uses its own window line on this span, plus or
                    // minus one twelfth (one slot), and then advances to its next window entry.
                    if (openCarRacingLineIndex[carIndex] >= 0)
                    {
                        float pos = otherCar.m_racingLine[openCarRacingLineIndex[carIndex]].Line;
                        minBlockRaceLine = Mathf.Min(minBlockRaceLine, pos - (1.0f / 12.0f));
                        maxBlockRaceLine = Mathf.Max(maxBlockRaceLine, pos + (1.0f / 12.0f));
                        ++openCarRacingLineIndex[carIndex];
                    }
                    else
                    {
                        // A car whose next span is this entry's span starts being followed from
                        // its first window entry on later spans.
                        if (mightBlock && rs.TrackSpan == otherCar.m_racingLine[0].TrackSpan)
                        {
                            mightBlockCars |= carBit;
                            openCarRacingLineIndex[carIndex] = 0;
                        }

                        for (int c = 0; c < 4; ++c)
                        {
                            Vector2 co = otherCar.GetWorldCorner(c);

                            float s = Vector2.Dot(co - sc, tangent);
                            
                            minBlockRaceLine = Mathf.Min(minBlockRaceLine, s);
                            maxBlockRaceLine = Mathf.Max(maxBlockRaceLine, s);
                        }

                        // Converts the projected distances to fractions of the span: corners at 2
                        // and 4.4 on an 8-wide span give 0.25 to 0.55.
                        minBlockRaceLine *= sn;
                        maxBlockRaceLine *= sn;
                    }

                    // A car to queue behind blocks the whole width unless it is within 0.25 ahead
                    // or has retired.
                    if (skipBlock && extraDist > 0.25f && !otherCar.HasRetired)
                    {
                        minBlockRaceLine = 0.0f;
                        maxBlockRaceLine = 1.0f;
                    }

                    // Within 1.3 car lengths (7.8), a car on the left (negative lateral offset)
                    // blocks from the left edge to its far corner, and a car on the right blocks
                    // from its near corner to the right edge.
                    if (!InPitLane && Mathf.Abs(extraDist) < (kCarLength * 1.3f))
                    {
                        // side-by-side forced block - this will cancel out any skipBlocks too...
                        float otherCarLateral = Vector2.Dot(otherCar.Position - Position, Right);
                        if (otherCarLateral < 0.0f)
                        {
                            minBlockRaceLine = 0.0f;
                        }
                        else
                        {
                            maxBlockRaceLine = 1.0f;
                        }
                    }

                    minBlockRaceLine = Mathf.Clamp(minBlockRaceLine, 0.0f, 1.0f);
                    maxBlockRaceLine = Mathf.Clamp(maxBlockRaceLine, 0.0f, 1.0f);

                    // Maps 0..1 to lane slots 0..11. The -0.01 keeps a value of 1 in slot 11, and the
                    // ceiling is held there too.
                    int minBlockLineIndex = Mathf.FloorToInt(minBlockRaceLine * (blockers.Count - 0.01f));
                    int maxBlockLineIndex = Mathf.Min(Mathf.CeilToInt(maxBlockRaceLine * (blockers.Count - 0.01f)), blockers.Count - 1);

                    // Marks each covered slot with the car's index; a later car covering the same
                    // slot overwrites it.
                    for (int l = minBlockLineIndex; l <= maxBlockLineIndex; ++l)
                    {
                        blockers[l] = carIndex;
                    }
                }
            }

            // RacingSpan is a struct, so the modified copy must be written back.
            rs.Blocked = blockers;
            m_racingLine[i] = rs;
        }
    }

    /// <summary>
    /// Sums the straight distances between consecutive window spans' default line positions.
    /// AvoidObstacles uses this as the baseline when costing lines.
    /// </summary>
    public float GetRacingLineLength()
    {
        float l = 0.0f;

        var span = m_track.GetSpan(m_racingLine[0].TrackSpan);
        Vector2 v = span.LinePosition2d;

        for (int i = 1; i < m_racingLine.Length; ++i)
        {
            var span2 = m_track.GetSpan(m_racingLine[i].TrackSpan);
            Vector2 v2 = span2.LinePosition2d;
            l += (v2 - v).magnitude;
            v = v2;
        }

        return l;
    }

    /// <summary>
    /// Computes the same sum while holding one lateral position t on every span; for example, t =
    /// 0.25 traces a line a quarter of the way in from the left edge.
    /// </summary>
    public float GetLineLength(float t)
    {
        float l = 0.0f;
        var span = m_track.GetSpan(m_racingLine[0].TrackSpan);
        Vector2 v = span.GetPosition2d(t);

        for (int i = 1; i < m_racingLine.Length; ++i)
        {
            var span2 = m_track.GetSpan(m_racingLine[i].TrackSpan);
            Vector2 v2 = span2.GetPosition2d(t);
            l += (v2 - v).magnitude;
            v = v2;
        }

        return l;
    }

    /// <summary>
    /// Moves the window's lateral Line values around the blockers UpdateObstacles recorded. The pit
    /// garage takes priority. Next, if any span from the first blocked one onward is occupied, the
    /// car looks for a free gap. Next comes pulling over. Otherwise the car eases back to each
    /// span's own line, or shades toward a car it was asked to block. Nothing happens during the
    /// first 3 s of race time.
    /// </summary>
    public void AvoidObstacles(float dt)
    {
        if (m_raceTime < 3.0f)
        {
            // No blocking in first three seconds of race...
            return;
        }

        //reset slow down info
        m_blockingLine = 1000.0f;
        m_slowDownForCar = null;

        // Work out lines to move to...
        int firstBlockSpan = -1;
        SpanBlockers dbgBlocked = new SpanBlockers();
        // Slots from the first blocked span onward are merged with OR, so a slot counts as taken
        // if any later span uses it. Spans before the first blocked one stay out of the union.
        for (int i = 0; i < m_racingLine.Length; ++i)
        {
            if (firstBlockSpan < 0)
            {
                dbgBlocked = m_racingLine[i].Blocked;
                if (!dbgBlocked.IsClear)
                {
                    firstBlockSpan = i;
                }
            }
            else
            {
                dbgBlocked.Merge(m_racingLine[i].Blocked);
            }
        }

       
        // Handle pit garage blocks...
        if (dbgBlocked.IsPitGarage)
        {
            // A pit-garage span anywhere after the first block sets every merged bit, so this
            // branch takes priority. Garage spans get the driver's offset beyond the span edge,
            // and the other spans from there on move to the middle.
            for (int j = firstBlockSpan; j < m_racingLine.Length; ++j)
            {
                if (m_racingLine[j].Blocked.IsPitGarage)
                {
                    float p = 0.0f;
                    if (m_myDriverIndex == 0)
                    {
                        if (m_track.PitGarageOnLeft)
                        {
                            p = -kPitLaneOffsetDriver0;
                        }
                        else
                        {
                            p = 1.0f + kPitLaneOffsetDriver0;
                        }
                    }
                    else if (m_myDriverIndex == 1)
                    {
                        if (m_track.PitGarageOnLeft)
                        {
                            p = -kPitLaneOffsetDriver1;
                        }
                        else
                        {
                            p = 1.0f + kPitLaneOffsetDriver1;
                        }
                    }
                    m_racingLine[j].Line = p;
                }
                else
                {
                    // Go to the middle for safety...
                    m_racingLine[j].Line = 0.5f;
                }
            }
        }
        else if (!dbgBlocked.IsClear)
        {
            // Others...
            {
                float bestLine = -1f;
                float bestLineCost = 1.0f;

                float bestBlockerLine = -1f;

                float dbgRun = GetRacingLineLength();

                float span = 1.0f / dbgBlocked.Count;
                // Candidate lines sit on slot boundaries at i = ib / 12 for ib = 1 to 11, that is,
                // from 1/12 to 11/12.
                float i = span * 1.0f;
                float maxDeltaLine = F1GameRules.Rules.DrivingStyleOvertakeDistance.GetValueForDrivingStyle(CurrentDrivingStyle);

                for ( int ib = 1; ib < dbgBlocked.Count; ++ib )
                {
                    //check if this is enough space to fit in...
                    if (dbgBlocked[ib - 1] < 0 && dbgBlocked[ib] < 0)
                    {
                        // This is a less cost in time of overtake line...
                        float otherLineLength = GetLineLength( i );
                        // A boundary is usable when the slots on both sides are free. Its cost is
                        // the window length along that fixed line divided by the default line's
                        // length. The cheapest boundary below the driving style's overtake limit
                        // is chosen. Separately, bestLine tracks the usable boundary nearest the
                        // current first entry, within a distance of 1.
                        float otherLineCost = (otherLineLength / dbgRun);
                        if (otherLineCost < maxDeltaLine)
                        {
                            maxDeltaLine = otherLineCost;
                            bestBlockerLine = i;
                        }

                        float lineDelta = Mathf.Abs(i - m_racingLine[0].Line);
                        if (lineDelta < bestLineCost)
                        {
                            bestLineCost = lineDelta;
                            bestLine = i;
                        }
                    }
                    i += span;
                }

                if (bestBlockerLine >= 0.0f)
                {
                    // When the chosen cost is still above 0.95, the nearest usable boundary is
                    // used instead.
                    if (maxDeltaLine > 0.95f)
                    {
                        // whatever, lets block it out with a closer one...
                        // can still be bad if there is no space anywhere...
                        bestBlockerLine = bestLine;
                    }

                    for (int j = firstBlockSpan; j < m_racingLine.Length; ++j)
                    {
                        RacingSpan c = m_racingLine[j];

                        if (dt == 0.0f)
                        {
                            // just snap to new position...
                            c.Line = bestBlockerLine;
                        }
                        else
                        {
                            // Each call moves a fixed share of the remaining gap, not scaled by
                            // dt: 10% at smoothness 0, down to 5% at smoothness 1. A dt of 0 snaps
                            // the line straight to the target.
                            c.Line = c.Line + (bestBlockerLine - c.Line) * Mathf.Lerp(0.1f, 0.05f, GetDriverSmoothness());
                        }

                        m_racingLine[j] = c;
                    }

                    AICar.SpanBlockers firstBlock = m_racingLine[firstBlockSpan].Blocked;
                    for (int block = 0; block < firstBlock.Count; ++block)
                    {
                        int blocked = firstBlock[block];
                        if (blocked >= 0)
                        {
                            // If this car is within x distance then try to goad it into blocking us too...
                            AICar otherCar = m_track.GetCar(blocked);
                            // Asks a car in the first blocked span to defend against this car for
                            // 0.5 s. This happens when their speeds are within 10 of each other,
                            // the gap is over 5.4 (0.9 car lengths), and that car is not already
                            // defending against a faster car.
                            if (Speed > (otherCar.Speed - 10f) &&
                                Speed < (otherCar.Speed + 10f))
                            {
                                if (otherCar.m_carToBlock == null || Speed > otherCar.m_carToBlock.Speed)
                                {
                                    float distanceToCarToBlock = GetTrackDistToOtherCar(otherCar);
                                    if (distanceToCarToBlock > kCarLength * 0.9f)
                                    {
                                        otherCar.m_carToBlock = this;
                                        otherCar.m_carToBlockTime = 0.5f;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (Type != ECarType.SafetyCar)
                {
                    // All lanes are blocked...
                    // slow down for a car...
                    SpanBlockers fsb = m_racingLine[firstBlockSpan].Blocked;
                    // With no usable gap, this car slows for the slowest car in the first blocked
                    // span. It skips any car already slowing for this one, so two cars never wait
                    // on each other.
                    for (int ii = 0; ii < fsb.Count; ++ii)
                    {
                        int blocked = fsb[ii];
                        if (blocked >= 0)
                        {
                            AICar blockingCar = m_track.GetCar(blocked);
                            if ((m_slowDownForCar == null || blockingCar.Speed < m_slowDownForCar.Speed) && (blockingCar.m_slowDownForCar != this))
                            {
                                m_slowDownForCar = blockingCar;
                            }
                        }
                    }
                }

                //attempt lean back to raceline...
                RacingSpan last = m_passedLine;
                // Spans before the first block drift back toward their own line by a share of dt
                // per call, for example 2% at dt 0.02. From the first block onward, each line is
                // nudged 1% toward the point where the straight from the previous chosen point to
                // the next span's point crosses this span, then clamped by half a car width.
                if (last.TrackSpan >= 0 && dt > 0.0f)
                {
                    for (int j = 0; j < m_racingLine.Length - 1; ++j)
                    {
                        RacingSpan c = m_racingLine[j];
                        AITrack.Span cSpan = m_track.GetSpan(c.TrackSpan);
                        
                        if (j < firstBlockSpan)
                        {
                            c.Line += (cSpan.Line - c.Line) * dt;
                            m_racingLine[j] = c;
                        }
                        else
                        {
                            //compute sticky line for c c+1
                            RacingSpan n = m_racingLine[j + 1];

                            AITrack.Span nSpan = m_track.GetSpan(last.TrackSpan);
                            AITrack.Span nnSpan = m_track.GetSpan(n.TrackSpan);
                            if (AITrack.IntersectLines(cSpan.Left, cSpan.Right, nSpan.GetPosition(last.Line), nnSpan.GetPosition(n.Line), out float t0, out _))
                            {
                                c.Line = cSpan.ClampLine(c.Line + (0.01f * (t0 - c.Line)), AICar.kCarHalfWidth);
                                m_racingLine[j] = c;
                            }

                            last = c;
                        }
                    }
                }
            }
        }
        else if (m_pullOver > 0.0f)
        {
            // Pulling over moves to the side away from the current line: a line under 0.5 heads to
            // 0.8, otherwise to 0.2, at a rate of dt per call.
            float wantLateral = (m_racingLine[0].Line < 0.5f) ? 0.8f : 0.2f;
            for (int j = 0; j < m_racingLine.Length; ++j)
            {
                RacingSpan c = m_racingLine[j];
                c.Line = c.Line + (wantLateral - c.Line) * dt;
                m_racingLine[j] = c;
            }
        }
        else
        {
            for (int j = 0; j < m_racingLine.Length; ++j)
            {
                RacingSpan c = m_racingLine[j];
                AITrack.Span cSpan = m_track.GetSpan(c.TrackSpan);
                float wantLine = cSpan.Line;

                float wantLateralScale = 1.0f;

                // Block another car...
                if (m_carToBlock)
                {
                    // Shades the target toward the blocked car's current line by the blocking
                    // scale and moves up to twice as fast. m_blockingLine only feeds the gizmo.
                    wantLine = Mathf.Lerp(wantLine, m_carToBlock.m_racingLine[0].Line, GetDriverBlockingScale());
                    wantLateralScale = Mathf.Lerp(1.0f, 2.0f, GetDriverBlockingScale());
                    m_blockingLine = wantLine;
                }

                c.Line = c.Line + (wantLine - c.Line) * wantLateralScale * dt;
                m_racingLine[j] = c;
            }
        }
    }

    /// <summary>
    /// adv is multiplied by zero, so the mesh sits at the last physics pose. Its height is the
    /// average of the four wheels' span-centre heights, and the rotation uses yaw only. m_physTime
    /// still drops by dt.
    /// </summary>
    public void UpdateTransformsQualifying(float dt)
    {
        var t = gameObject.transform;

        float adv = 0.0f * (dt - m_physTime);
        m_physTime -= dt;

        Vector2 esPos = m_position + adv * m_velocity;
        float esYaw = m_yaw + adv * m_yawVelocity;

        Vector3 esFwd = new Vector3(Mathf.Sin(esYaw), 0.0f, Mathf.Cos(esYaw));

        //sample wheels for height...
        float height = 0.0f;
        for (int i = 0; i < 4; ++i)
        {
            Vector2 wp = GetWorldWheelPos(i, esPos, esYaw);
            int span0, span1;
            float segFrac = GetSpanDataForPointOnCar(wp, out span0, out span1);

            Vector3 s0m = m_track.GetSpanPosition(span0, 0.5f);
            float h0 = s0m.y;
            Vector3 s1m = m_track.GetSpanPosition(span1, 0.5f);
            float h1 = s1m.y;
            float h = Mathf.Lerp(h0, h1, segFrac);
            height += h;
        }
        height *= 0.25f;

        var wp2 = new Vector3(esPos.x, height, esPos.y);

        {
            var fwd = esFwd;

            var wr = Quaternion.LookRotation(fwd, Vector3.up);

            t.SetPositionAndRotation(wp2, wr);
        }
    }

    /// <summary>
    /// Picks the two spans on either side of a point and returns its fraction between them. If the
    /// point is already past the next span (negative distance), it uses the next and next-but-one
    /// spans; otherwise it uses the passed and next spans. For example, p0 = −2 and p1 = 6 give 2 /
    /// 8 = 0.25. The window needs at least two entries.
    /// </summary>
    public float GetSpanDataForPointOnCar(Vector2 worldPos2d, out int span0, out int span1)
    {
        int s0 = m_passedLine.TrackSpan;
        float p0 = m_track.GetDistanceToSpan(s0, worldPos2d);

        int s1 = m_racingLine[0].TrackSpan;
        float p1 = m_track.GetDistanceToSpan(s1, worldPos2d);

        int s2 = m_racingLine[1].TrackSpan;
        float p2 = m_track.GetDistanceToSpan(s2, worldPos2d);

        if (p1 < 0.0f)
        {
            span0 = s1;
            span1 = s2;
            return p1 / (p1 - p2);
        }
        else
        {
            span0 = s0;
            span1 = s1;
            return p0 / (p0 - p1);
        }
    }

    /// <summary>
    /// Turns the wheels, extrapolates the pose, classifies each wheel's surface and builds the body
    /// rotation from the wheel heights. The surfaces stored here feed GetTyreFriction and the smoke
    /// check on later physics steps.
    /// </summary>
    public void UpdateTransforms(float dt)
    {
        var t = gameObject.transform;

        //rotate wheels...
        for (int i = 0; i < 4; ++i)
        {
            Vector2 wheelVel = GetWorldVelocityAtWorldPos(m_wheels[i].m_posWorld);

            Vector2 forward = m_wheels[i].m_front ? ForwardSteered : Forward; //wheel contact dir 

            // Roll advances by the distance rolled divided by the radius: at speed 35 and dt 0.01
            // the wheel covers 0.35, so it turns 1 radian.
            m_wheels[i].m_roll = m_wheels[i].m_roll - Vector2.Dot(wheelVel, forward) * dt / m_wheels[i].m_radius;
            m_wheels[i].m_roll = ((m_wheels[i].m_roll * (180.0f / Mathf.PI) + 180.0f) % 360.0f - 180.0f) * (Mathf.PI / 180.0f); //centre roll around origin...
        }

        if (m_mesh != null)
        {
            for ( int i = 0; i < 4; ++i)
            { 
                Quaternion rot = Quaternion.AngleAxis(m_wheels[i].m_roll * (180.0f / Mathf.PI), Vector3.right);
                if (m_wheels[i].m_front)
                    rot = Quaternion.AngleAxis(m_steering * (180.0f / Mathf.PI), Vector3.up) * rot;
                m_wheels[i].m_transform.localRotation = rot;
            }
        }

        // Shifts the pose by the frame time minus the physics time accumulated since the last
        // frame. For example, a physics time of 0.02 and a dt of 0.016 give an adv of −0.004,
        // drawing the car slightly back along its velocity, and leave 0.004 for the next frame.
        float adv = dt - m_physTime;
        m_physTime -= dt;

        Vector2 esPos = m_position + adv * m_velocity;
        float esYaw = m_yaw + adv * m_yawVelocity;

        AITrack.Span lf = m_track.GetSpan(m_racingLine[0].TrackSpan);
        // All four wheels are classified against the planes of the next span only.
        lf.GetKerbLeft(out Plane2d lfInKL, out Plane2d lfOutKL, out Plane2d lfInML, out Plane2d lfOutML, m_track);
        lf.GetKerbRight(out Plane2d lfInKR, out Plane2d lfOutKR, out Plane2d lfInMR, out Plane2d lfOutMR, m_track);

        //sample wheels for height...
        float height = 0.0f;
        for (int i = 0; i < 4; ++i)
        {
            Vector2 wp = GetWorldWheelPos(i, esPos, esYaw);
            m_wheels[i].m_posWorld = Vector2dTo3d(wp);

            WheelSurface surface = WheelSurface.Grass;
            bool onKerb = false;

            // Each wheel is tested against the left-side planes in order; if it is inside the
            // first left plane, it is tested against the right-side planes instead. Inside the
            // first plane is track, between the first and second planes is kerb, then track again,
            // then gravel, and beyond all four planes is grass.
            if (lfInKL.PointDistance(wp) > 0.0f)
            {
                if (lfInKR.PointDistance(wp) > 0.0f)
                {
                    surface = WheelSurface.TrackDry;
                }
                else if (lfOutKR.PointDistance(wp) > 0.0f) 
                {
                    surface = WheelSurface.TrackDry;
                    onKerb = true;
                }
                else if (lfInMR.PointDistance(wp) > 0.0f) 
                {
                    surface = WheelSurface.TrackDry;
                }
                else if (lfOutMR.PointDistance(wp) > 0.0f) 
                {
                    surface = WheelSurface.Gravel;
                }
            }
            else if (lfOutKL.PointDistance(wp) > 0.0f) 
            {
                surface = WheelSurface.TrackDry;
                onKerb = true;
            }
            else if (lfInML.PointDistance(wp) > 0.0f) 
            {
                surface = WheelSurface.TrackDry;
            }
            else if (lfOutML.PointDistance(wp) > 0.0f) 
            {
                surface = WheelSurface.Gravel;
            }

            // Dry readings become wet or damp according to the track's wetness, and kerb readings
            // follow the same rule.
            if (surface == WheelSurface.TrackDry)
            {
                if (m_track.Wetness == AITrackWetness.Wet)
                {
                    surface = WheelSurface.TrackWet;
                }
                else if (m_track.Wetness == AITrackWetness.Damp)
                {
                    surface = WheelSurface.TrackDamp;
                }
            }

            int span0, span1;
            float segFrac = GetSpanDataForPointOnCar(wp, out span0, out span1);

            Vector3 s0m = m_track.GetSpanPosition(span0, 0.5f);
            float h0 = s0m.y;
            Vector3 s1m = m_track.GetSpanPosition(span1, 0.5f);
            float h1 = s1m.y;
            float h = Mathf.Lerp(h0, h1, segFrac);

            m_wheels[i].m_surface = surface;
            m_wheels[i].m_onKerb = onKerb;

            if (onKerb)
            {
                h += 0.2f; // Kerb is about 18cm or less... need to tune.
            }

            // Wheel heights include the kerb lift, so the body rotation below tilts over kerbs.
            m_wheels[i].m_posWorld = m_wheels[i].m_posWorld + new Vector3(0.0f, h, 0.0f);

            height += h;
        }
        height *= 0.25f;

        // side runs from the rear-axle midpoint to the front-axle midpoint, and fwd runs from the
        // left wheel pair to the right pair (wheels 0 and 2 are on the right). Their cross product
        // is the body's up vector, and side is then used as the look direction.
        Vector3 side = Vector3.Lerp(m_wheels[0].m_posWorld, m_wheels[1].m_posWorld, 0.5f) -
                    Vector3.Lerp(m_wheels[2].m_posWorld, m_wheels[3].m_posWorld, 0.5f);

        Vector3 fwd = Vector3.Lerp(m_wheels[0].m_posWorld, m_wheels[2].m_posWorld, 0.5f) -
                      Vector3.Lerp(m_wheels[1].m_posWorld, m_wheels[3].m_posWorld, 0.5f);


        Vector3 up = Vector3.Cross(side, fwd);
        up.Normalize();

        var side2 = side.normalized;

        var wp2 = new Vector3(esPos.x, height, esPos.y);

        {
            var f = side2;

            var wr = Quaternion.LookRotation(f, up);

            t.SetPositionAndRotation(wp2, wr);
        }
    }

    /// <summary>
    /// Tries speeds from the cap downward in up to sixteen steps of one sixteenth of the cap. It
    /// returns the first speed where the grip (four wheels, each at that speed's downforce times
    /// friction) beats the centripetal force m·v²/r, for example 700 × 30² / 100 = 6300 at radius
    /// 100. That speed is then scaled by the driver and car corner factors. Radii of 0 or less, or
    /// over 200, count as straight and get the cap; if no sample holds, the result is 10.
    /// </summary>
    public float GetMaxSpeedForCorner(float radius)
    {
        //work out max speed using downforce at current speed...

        if (radius <= 0.0f)
            return 111.111115f;

        if (radius > 200.0f)
            return 111.111115f;

        const float kSampleSpeedScale = 1.0f / 16.0f;
        float v = 10.0f;

        float cornerSpeedScale = 1f;
        cornerSpeedScale *= GetDriverCorneringSpeedScale();
        cornerSpeedScale *= GetCarComponentCornerSpeedScale(radius);
        v = 111.111115f;

        while (v >= 111.111115f * kSampleSpeedScale)
        {
            float centri = (m_mass * v * v) / radius;

            float downforce = CalculateDownforce(v * v, 1.0f); // Driving style no longer affects corning...

            // The 1.25 grip boost that UpdatePhysicsA applies is not used here, so the physics has
            // more grip than this estimate assumes.
            float maxGrip = 0.0f;
            for (int i = 0; i < 4; ++i)
                maxGrip += downforce * GetTyreFriction(i);

            if (maxGrip > centri)
            {
                v *= cornerSpeedScale;
                
                // Only tyres at exactly 0 condition scale the result by the compound's
                // worn-friction factor.
                if (TyreCondition == 0.0f)
                {
                    v *= F1GameRules.Rules.WornTyreFrictionScale.GetValueForTyreType(CurrentTyres);
                }

                return v; //SAFE
            }

            v -= (111.111115f * kSampleSpeedScale);
        }

        return 10.0f; //very slow speed - not likely to use it
    }

    /// <summary>
    /// Clamps the percentage before blending: 150 returns b and −10 returns a.
    /// </summary>
    protected static float LerpPercent(float a, float b, float percent)
    {
        float p = Mathf.Clamp(percent * 0.01f, 0.0f, 1.0f);
        return Mathf.Lerp(a, b, p);
    }

    /// <summary>
    /// Converts a percentage to a clamped factor from 0 to 1: 45 gives 0.45.
    /// </summary>
    protected static float PercentToFactor(float percent)
    {
        return Mathf.Clamp(percent * 0.01f, 0.0f, 1.0f);
    }

    protected float GetDriverBrakingThreshold()
    {
        return m_driverFactors.BrakingThreshold;
    }

    protected float GetDriverCorneringSpeedScale()
    {
        return m_driverFactors.CorneringSpeedScale;
    }

    protected float GetDriverOvertakingSpeedDelta()
    {
        return m_driverFactors.OvertakingSpeedDelta;
    }

    protected float GetDriverBlockingScale()
    {
        return m_driverFactors.BlockingScale;
    }

    protected float GetDriverSmoothness()
    {
        return m_driverFactors.Smoothness;
    }

    protected float GetDriverTyreWearScale()
    {
        return m_driverFactors.SmoothnessTyreWearScale;
    }

    protected float GetCarComponentTopSpeedScale()
    {
        return m_carFactors.TopSpeed;
    }

    protected float GetCarComponentAccelerationScale()
    {
        return m_carFactors.Acceleration;
    }

    protected float GetCarComponentBrakingScale()
    {
        return m_carFactors.Deceleration;
    }

    protected float GetCarComponentGripScale()
    {
        return m_carFactors.Grip;
    }

    protected float GetCarComponentCornerSpeedScale(float cornerRadius)
    {
        if (cornerRadius < kLowSpeedCornerRadius)
        {
            return m_carFactors.LowSpeedCorner;
        }
        else
        {
            return m_carFactors.HighSpeedCorner;
        }
    }

    protected float GetCarComponentFuelEfficiency()
    {
        return m_carFactors.FuelEfficiency;
    }

    /// <summary>
    /// Empty hook; UpdateDriving calls it for the local player at each new track point outside
    /// qualifying.
    /// </summary>
    protected void SwitchCamera( AITrackPoint trackPoint )
    {
    }


    // Change how visible this car is, for blinking when crashed out...
    public void SetBlinkVisible(bool visible)
    {
        // Hiding also hides the sprites, but showing leaves them as they are. The effect objects
        // are toggled both ways.
        if (!visible)
        {
            ShowSprites(false);
        }
        if (m_smokeVfx)
        {
            m_smokeVfx.gameObject.SetActive(visible);
        }
        if (m_trail)
        {
            m_trail.gameObject.SetActive(visible);
        }
        if (m_sparkVfx)
        {
            m_sparkVfx.gameObject.SetActive(visible);
        }
        if (m_boostVfx)
        {
            m_boostVfx.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Decides throttle, brake and steering for this step and advances the span window. The target
    /// speed starts from the next span's corner limit, is capped in slow pit zones or behind the
    /// safety car, and follows any car being queued behind; look-ahead braking handles slower spans
    /// further on. When the car crosses the next span, that span becomes the passed span,
    /// track-point events such as pit stops, sectors and laps fire, and a new span is appended.
    /// </summary>
    public void UpdateDriving(float dt)
    {
        //steer towards target!
        float speed = m_velocity.magnitude;

        if (speed > 0.0f)
        {
            //update line times...
            float sampleToTime = 1.0f / m_velocity.magnitude;
            float time = 0.0f;
            Vector2 pos = m_position;
            for (int i = 0; i < m_racingLine.Length; ++i)
            {
                Vector2 l = m_track.GetSpanPosition2d(m_racingLine[i].TrackSpan, m_racingLine[i].Line);
                time = time + (l - pos).magnitude * sampleToTime;
                m_racingLine[i].Time = time;
                pos = l;
            }
        }

        float targetSpeed = m_racingLine[0].MaxSpeed;
        // The pit-lane and safety caps look one span further ahead, at the end point of entry 1.
        if (m_track.TrackPoints[m_track.GetSpanEndTrackPoint(m_racingLine[1].TrackSpan)].IsPitLaneSlow)
        {
            targetSpeed = Mathf.Min(targetSpeed, kPitLaneMaxSpeed);
        }
        else if (RaceManager.IsSafetyCarActive)
        {
            targetSpeed = Mathf.Min(targetSpeed, kSafetyActiveMaxSpeed);
        }

        float targetBrakeScale = 1.0f;
        if (m_slowDownForCar)
        {
            const float kBlockSpeedLateralGain = 2f;
            const float kBlockSpeedLateralRange = kCarWidth / 2.0f;

            // The gap ahead is reduced by 1.3 car lengths (7.8). The target is the other car's
            // speed, plus 2 per unit of gap, plus 1.2 times the speed difference, never below 0.
            // For example, a speed of 40, a gap of 5 and a difference of −3 give 40 + 10 − 3.6 =
            // 46.4.
            float rangeToCar = Vector2.Dot(m_slowDownForCar.Position - Position, Forward) - (kCarLength * 1.3f);
            float speedDelta = m_slowDownForCar.TrackSpeed - TrackSpeed;
            float lgain = kBlockSpeedLateralGain;
            float lrange = kBlockSpeedLateralRange;

            if (InPitLane || RaceManager.IsSafetyCarActive)
            {
                rangeToCar -= (kCarLength * 1.3f); // Pad with extra space in pit lane...
                // Closing by more than 20 allows the brake to go up to 4, beyond the usual limit
                // of 1.
                if (speedDelta < -20f)
                {
                    //when approaching fast and in pitlane, avoid headon collision by braking harder
                    targetBrakeScale = 4.0f;
                }
            }

            targetSpeed = Mathf.Min(targetSpeed, Mathf.Max(0.0f, m_slowDownForCar.TrackSpeed + (lgain * rangeToCar) + (lrange * speedDelta)));
        }
        else if (m_pullOver > 0.0f)
        {
            // pull over for lappers...
            targetSpeed *= 0.9f;
        }

        // Each pedal share is the speed change needed divided by one second's maximum change. For
        // example, a target of 50 at speed 45 with an acceleration of 10 gives a throttle of 0.5.
        m_accelerator = Mathf.Clamp((targetSpeed - speed) / GetMaxAcceleration(speed), 0.0f, 1.0f);
        m_brake = Mathf.Clamp((speed - targetSpeed) / GetMaxDeceleration(speed), 0.0f, targetBrakeScale);

        // During a stop the brake is full and the timer counts down. When the timer drops below 1
        // s the pit profile is applied, and at 0 the timer restarts from m_pitWait, which is
        // normally 0 and so ends the stop. The safety car's timer does not count down.
        if (m_doingPitStop > 0.0f)
        {
            m_brake = 1.0f;

            if (Type != ECarType.SafetyCar)
            {
                float was = m_doingPitStop;

                m_doingPitStop -= dt;

                if (m_doingPitStop < 1.0f && was >= 1.0f)
                {
                    // switch the profile...
                    SetPitStopProfile();
                }

                if (m_doingPitStop <= 0.0f)
                {
                    m_doingPitStop = m_pitWait;
                }
            }
        }

        // Look-ahead braking from entry 4 onward: for a slower span, the brake share is the time
        // needed to shed the speed divided by the time to reach that span. Going from 80 to 50 at
        // a deceleration of 30 needs 1 s; reaching the span in 2 s gives a brake of 0.5.
        for (int i = 4; i < m_racingLine.Length; ++i)
        {
            float nextMaxSpeed = m_racingLine[i].MaxSpeed;
            if (i == 4)
            {
                if (m_track.TrackPoints[m_track.GetSpanEndTrackPoint(m_racingLine[i].TrackSpan)].IsPitLaneSlow)
                {
                    nextMaxSpeed = kPitLaneMaxSpeed;
                }
            }
            if (nextMaxSpeed < speed)
            {
                //work out if we need to brake...
                float time = m_racingLine[i].Time;
                if (time > 0)
                {
                    float maxDecel = GetMaxDeceleration(speed);
                    float v2 = speed - nextMaxSpeed;
                    float time2 = v2 / maxDecel;
                    float frac = Mathf.Clamp(time2 / time, 0.0f, 1.0f);

                    m_brake = Mathf.Max(m_brake, frac);
                }
            }
        }

        // Brake shares below the driver's threshold are dropped unless the car is slowing for
        // another car, and any braking cuts the throttle.
        if (m_brake < GetDriverBrakingThreshold() && (m_slowDownForCar == null ))
            m_brake = 0.0f;

        if (m_brake > 0.0f)
            m_accelerator = 0.0f;

        if (m_retired)
        {
            m_accelerator = 0.0f;
            // A retired car coasts under light brake. During the last 4 s before removal it
            // blinks, visible while the fractional part of the remaining time is under 0.7: 2.5 s
            // left shows the car and 2.8 s hides it.
            m_brake = Mathf.Min(0.2f, m_trackSpeed);

            if (m_retiredRemoveDelay > 0.0f)
            {
                m_retiredRemoveDelay -= dt;

                if (m_retiredRemoveDelay <= 0.0f)
                {
                    m_retiredRemoveDelay = 0.0f;
                    SetBlinkVisible(true);
                    RaceManager.MoveRetiredCarFromTrack(this);
                }
                else if (m_retiredRemoveDelay < 4.0f)
                {
                    float d = m_retiredRemoveDelay - Mathf.Floor(m_retiredRemoveDelay);
                    bool visible = d < 0.7f;
                    SetBlinkVisible(visible);
                }
            }
        }

        // The target is taken before the window shifts below.
        Vector2 target = GetSteeringTargetPos(m_velocity.magnitude * kSteeringLookAheadScale);

        // The car is held during a stop or in the garage; reaching the pit point below can also
        // set this flag in the same step.
        m_hardStop = m_doingPitStop > 0f || m_inGarage;

        // The next span's line counts as reached once the signed distance to it is 0 or less.
        if (m_track.GetDistanceToSpan(m_racingLine[0].TrackSpan, m_position) <= 0.0f)
        {
            m_passedPassedTrackSpan = m_passedLine.TrackSpan;
            m_passedLine = m_racingLine[0];
            int m_point = m_track.GetSpanStartTrackPoint(m_passedLine.TrackSpan);
            // Events fire only on the first span of a track point, so each point triggers once per
            // pass.
            bool changedPoint = (m_track.GetPointFirstSpan(m_point) == m_passedLine.TrackSpan);
            AITrackPoint.EType m_type = m_track.GetPointType(m_point);
            bool qualifying = RaceManager.GetRaceMode() == RaceManager.F1RaceMode.Qualifying;

            if (changedPoint)
            {
                // Switch camera...
                if (Type == ECarType.LocalPlayer && !qualifying)
                {
                    SwitchCamera(m_track.TrackPoints[m_point]);
                }

                // Arriving at this car's pit point with a stop pending starts a 3 s stop (held
                // indefinitely for the safety car) and clears the request, which rebuilds the
                // window.
                if (m_type == MyPitStopType && DoPitStop)
                {
                    m_hardStop = true;
                    if (Type == ECarType.SafetyCar)
                        m_doingPitStop = float.MaxValue;
                    else
                        m_doingPitStop = 3.0f;
                    DoPitStop = false;
                }
                else if ( m_type == AITrackPoint.EType.PitEnd && Type == ECarType.SafetyCar )
                {
                    RaceManager.IsSafetyCarActive = true; // drive onto main loop...
                }
                else if (m_type == AITrackPoint.EType.StartSector)
                {
                    finishSector();
                }
                else if (m_type == AITrackPoint.EType.StartLine || m_type == AITrackPoint.EType.PitLaneStartLine)
                {
                    finishSector();
                    if (Type == ECarType.SafetyCar && m_type == AITrackPoint.EType.PitLaneStartLine)
                    {
                        RaceManager.IsSafetyCarActive = false; // go back to pit lane...
                    }

                    // The first start-line crossing only begins lap 1. Later crossings store the
                    // lap time, update the best times (and, in qualifying, the best-lap setup),
                    // and report the lap from lap 2 onward.
                    if (m_lap > 0)
                    {
                        m_lastLapTime = m_lapTime;
                        
                        if (qualifying)
                        {
                            if (m_lapTime < BestQualifyingLapTime)
                            {
                                m_bestLapTime = m_lapTime;
                                BestQualifyingLapTime = m_lapTime;
                                SetQualifyingTyres(CurrentTyres);
                                m_bestLapAerodynamics = CurrentAerodynamics;
                                m_bestLapAerodynamicsFactor = CurrentAerodynamicsFactor;
                                m_bestLapGearing = CurrentGearing;
                                m_bestLapGearingFactor = CurrentGearingFactor;
                            }
                        }
                        else
                        {
                            m_bestLapTime = Mathf.Min(m_lapTime, m_bestLapTime);
                        }
                    }

                    ++m_lap;

                    if ( m_lap > 1 )
                    {
                        RaceManager.CarHasFinishedLap(this, m_myDriverIndex);
                    }

                    m_lapTime = 0.0f;
                }
                else if (m_type == AITrackPoint.EType.PitStart && Type == ECarType.RemotePlayer)
                {
                    // Remote player commentary...
                    if (NextPitTyres != ETyreType.None && NextPitTyres != CurrentTyres)
                    {
                        RaceManager.Commentary.PlayCommentary(ECommentId.PitStopWithTyreChange, RaceManager.RemotePlayerName, DriverName, RaceRankString, NextPitTyres.ToString());
                    }
                    else
                    {
                        RaceManager.Commentary.PlayCommentary(ECommentId.PitStop, RaceManager.RemotePlayerName, DriverName, RaceRankString);
                    }
                }
            }

            //copy lines...
            for (int i = 1; i < m_racingLine.Length; ++i)
            {
                // Shifts the window by one entry. The last entry is then replaced by its successor
                // using the same rules as RebuildRacingLine, with the span's own racing line as
                // its Line.
                m_racingLine[i - 1] = m_racingLine[i];
            }

            //append new line...
            int trackSpan = m_racingLine[m_racingLine.Length - 1].TrackSpan;
            AITrackPoint.EType endTpType = m_track.GetPointType(m_track.GetSpanEndTrackPoint(trackSpan));
            if (DoPitStop && endTpType == AITrackPoint.EType.PitStart && CurrentLap < RaceManager.LapCount)
            {
                trackSpan = m_track.NumMainLoopSpans;
            }
            else if (trackSpan == m_track.NumSpans - 1)
            {
                trackSpan = m_track.GetPitLaneEndSpan();
            }
            else if (trackSpan >= m_track.NumMainLoopSpans)
            {
                ++trackSpan;
            }
            else
            {
                trackSpan = (trackSpan + 1) % m_track.NumMainLoopSpans;
            }

            float line = m_track.GetSpanRacingLine(trackSpan);
            float maxSpeed = GetMaxSpeedForCorner(m_track.GetSpan(trackSpan).Radius);
            m_racingLine[m_racingLine.Length - 1] = new RacingSpan()
            {
                Line = line,
                TrackSpan = ((short)trackSpan),
                MaxSpeed = maxSpeed
            };
        }

        //steering...
        {
            Vector2 localTarget = WorldPosToLocal(target);
            // Divides the angle to the target in car space by the 45° limit and clamps the result:
            // a target at local (1, 1) is 45° to the right and gives 1.
            m_steering = Mathf.Clamp(Mathf.Atan2(localTarget[0], localTarget[1]) / kSteeringLimit, -1.0f, 1.0f);
        }
    }

    public void SetQualifyingTyres(ETyreType tyreType)
    {
        CurrentTyres = tyreType;
        m_bestLapTyres = tyreType;
    }

    /// <summary>
    /// The rank is 1 plus the number of non-safety cars further along by TrackDistance.
    /// Debug-forced ranks push this car down or replace its rank. Nothing changes before lap 1
    /// (unless the car has retired), after finishing, or for the safety car.
    /// </summary>
    public void UpdateRaceRank()
    {
        if (m_lap > 0 || m_retired)
        {
            if (!HasFinishedRace() && Type != ECarType.SafetyCar)
            {
                m_raceRank = 1;
                for (int i = 0; i < m_track.NumCars; ++i)
                {
                    AICar car = m_track.GetCar(i);
                    if (TrackDistance < car.TrackDistance && car.Type != ECarType.SafetyCar)
                    {
                        ++m_raceRank;
                    }
                    else if (car.DebugForceRaceRank > 0)
                    {
                        if (DebugForceRaceRank == 0 || car.DebugForceRaceRank < DebugForceRaceRank)
                            ++m_raceRank;
                    }
                }
                if (DebugForceRaceRank > 0)
                {
                    m_raceRank = DebugForceRaceRank;
                }
            }
        }
    }

    /// <summary>
    /// Wear and fuel use are distance divided by range. At 50 per second for 0.02 s (1 unit) with a
    /// range of 100,000, each falls by 0.00001; tyre wear is also scaled by track temperature. Fuel
    /// reaching about 0 retires the car.
    /// </summary>
    public void UpdateTyresAndFuel(float dt)
    {
        if (!HasFinishedRace() && Type != ECarType.SafetyCar)
        {
            float speed = m_velocity.magnitude;

            float dMeters = speed * dt;

            // Tyre condition lost based on speed and tyre type. Also impacted by temperature of the track...
            float dTyreWear = dMeters / TyreRangeMeters;
            float temperatureWearScale = F1GameRules.Rules.TemperatureWearScale.Evaluate(RaceManager.Weather.CurrentTemperatureNormalisedToGlobal);
            dTyreWear *= temperatureWearScale;
            TyreCondition = Mathf.Max(0.0f, TyreCondition - dTyreWear);

            // Fuel lost based on speed and mode...
            Fuel = Mathf.Max(Fuel - (speed * dt) / FuelRangeMeters, 0.0f);

            if(m_retired == false && Mathf.Approximately(Fuel,0.0f))
            {
                if (Type == ECarType.LocalPlayer || Type == ECarType.RemotePlayer)
                {
                    RaceManager.Commentary.PlayCommentary(ECommentId.OutOfFuel, DriverName);
                }
                RetireFromRace();
            }
        }
    }

    /// <summary>
    /// Prompts for the local player: low fuel after 5 s in an engine mode other than Low; low
    /// tyres; and rain due within the best qualifying lap time plus 10 s, when wet tyres are
    /// neither fitted nor queued.
    /// </summary>
    public void UpdateDriverFeedback()
    {
        if (Type == ECarType.LocalPlayer && !m_retired && !HasFinishedRace() && !RaceManager.IsSafetyCarActive)
        {
            bool tooLittleFuel = RemainingFuelDistance < RemainingRaceDistance;
            if (tooLittleFuel && CurrentEngineMode != EEngineMode.Low && m_engineModeTime > 5.0f)
            {
                RaceManager.Commentary.PlayFeedback(EFeedbackId.LowFuel, MyDriverIndex);
            }

            // The too-much-fuel prompt also requires that the car is not attacking and that fuel
            // would still last in the next engine mode up, found by adding 1 to the enum's byte
            // value.
            bool tooMuchFuel = RemainingFuelDistance > RemainingRaceDistance;
            if (tooMuchFuel && CurrentDrivingStyle != EDrivingStyle.Attack && m_engineModeTime > 5.0f &&
                GetRemainingFuelDistance((EEngineMode)((byte)CurrentEngineMode + 1)) > RemainingRaceDistance)
            {
                RaceManager.Commentary.PlayFeedback(EFeedbackId.TooMuchFuel, MyDriverIndex);
            }

            bool tooLittleTyres = RemainingTyreDistance < RemainingRaceDistance;
            if (tooLittleTyres)
            {
                // Commentary state machine...
                RaceManager.Commentary.PlayFeedback(EFeedbackId.LowTyres, MyDriverIndex);
            }

            // Warning of rain - considering available tyre options and time to pit...
            WeatherType current = RaceManager.CurrentWeather;
            WeatherType next = RaceManager.NextWeather;
            float timeTilRain = RaceManager.TimeToNextRain;
            bool imminentRain = (timeTilRain > 0.0f) && (timeTilRain < (BestQualifyingLapTime + 10.0f)); // Allow 10s after the lap finishes to pit for tyres...
            if (imminentRain && CurrentTyres != ETyreType.Wet)
            {
                if (!DoPitStop || NextPitTyres != ETyreType.Wet)
                {
                    RaceManager.Commentary.PlayFeedback(EFeedbackId.RainWarning, MyDriverIndex);
                }
            }
        }
        else
        {
            m_tooLittleFuel = false;
            m_tooMuchFuel = false;
        }
    }

    /// <summary>
    /// Only the first call starts the removal delay and reports the retirement.
    /// </summary>
    [ContextMenu("Debug - Retire")]
    public void RetireFromRace()
    {
        if (!m_retired)
        {
            m_retired = true;
            m_retiredRemoveDelay = F1GameRules.Rules.TimeToRemoveRetiredCar;
            RaceManager.CarHasRetired(this, m_myDriverIndex);
        }
    }

    /// <summary>
    /// Returns the range in metres: kilometres from the rules × 1000 × fuel efficiency. An engine
    /// mode of None gives 0.
    /// </summary>
    public float GetFuelRangeMeters(EEngineMode engineMode)
    {
        float fuelRange = 0.0f;

        switch (engineMode)
        {
            case EEngineMode.Low: fuelRange = F1GameRules.Rules.FuelRangeKM_EngineLow.GetValueForTyreType(CurrentTyres); break;
            case EEngineMode.Neutral: fuelRange = F1GameRules.Rules.FuelRangeKM_EngineNeutral.GetValueForTyreType(CurrentTyres); break;
            case EEngineMode.Overtake: fuelRange = F1GameRules.Rules.FuelRangeKM_EngineOvertake.GetValueForTyreType(CurrentTyres); break;
        }

        return fuelRange * 1000.0f * GetCarComponentFuelEfficiency();
    }

    public float FuelRangeMeters
    {
        get { return GetFuelRangeMeters(CurrentEngineMode); }
    }

    public float GetRemainingFuelDistance(EEngineMode engineMode)
    {
        return GetFuelRangeMeters(engineMode) * Fuel;
    }

    public float RemainingFuelDistance
    {
        get { return FuelRangeMeters * Fuel; }
    }

    public float RemainingFuelLaps
    {
        get { return RemainingFuelDistance / m_track.TrackDistance; }
    }

    public float TyreRangeMeters => GetTyreRangeMeters(CurrentTyres);

    public float RemainingTyreDistance => TyreRangeMeters * TyreCondition;

    public float RemainingTyreLaps => RemainingTyreDistance / m_track.TrackDistance;

    /// <summary>
    /// Race length minus the distance covered. The AI pit and boost decisions compare it with the
    /// remaining fuel and tyre distance.
    /// </summary>
    public float RemainingRaceDistance => (m_track.TrackDistance * RaceManager.LapCount) - m_trackDistance;

    public float RemainingRaceLaps => RemainingRaceDistance / m_track.TrackDistance;

    public float GetTyreRangeMeters(ETyreType tyreType)
    {
        return GetTyreRangeMeters(tyreType, CurrentEngineMode);
    }

    /// <summary>
    /// Returns the tyre range in metres from the engine-mode table, divided by the driver's wear
    /// scale. For example, 80 km with a scale of 1.25 gives 64,000.
    /// </summary>
    public float GetTyreRangeMeters(ETyreType tyreType, EEngineMode engineMode)
    {
        float tyreRange = 0.0f;

        switch (engineMode)
        {
            case EEngineMode.Low: tyreRange = F1GameRules.Rules.TyreRangeKM_DrivingConserve.GetValueForTyreType(tyreType); break;
            case EEngineMode.Neutral: tyreRange = F1GameRules.Rules.TyreRangeKM_DrivingNeutral.GetValueForTyreType(tyreType); break;
            case EEngineMode.Overtake: tyreRange = F1GameRules.Rules.TyreRangeKM_DrivingAttack.GetValueForTyreType(tyreType); break;
        }

        return tyreRange * 1000.0f / GetDriverTyreWearScale();
    }

    /// <summary>
    /// Decides pit stops and boost for non-local cars. The safety car drives into the pits when no
    /// safety car is wanted and out onto the track otherwise. Other cars pit when under 1.4 laps of
    /// tyre remain, more race than tyre distance is left (with 1,000 to spare) and no teammate is
    /// queued to pit; they never pit on the last lap. Remote players boost for 5 s when stuck
    /// behind a rival at least 20 s after their last boost, or on the final lap with fuel to spare.
    /// </summary>
    protected void UpdateAI(float dt)
    {
        if (RaceManager.IsSafetyCarActive && CurrentDrivingStyle == EDrivingStyle.Attack)
        {
            m_boostTime = 0.0f;
            SetDrivingStyle(EDrivingStyle.Neutral);
        }

        if (Type == ECarType.LocalPlayer || Type == ECarType.None)
        {
            return;
        }
        else if (Type == ECarType.SafetyCar)
        {
            if (RaceManager.WantSafetyCar == 0)
            {
                DoPitStop = true; // drive into pit lane...
            }
            else
            {
                DoPitStop = false; // drive onto main loop...
                m_doingPitStop = 0.0f;
            }
        }
        else
        {
            if (CurrentLap == RaceManager.LapCount)
            {
                DoPitStop = false;
            }
            else if (!DoPitStop && !InPitLane
                && RemainingTyreLaps < 1.4f && (RemainingRaceDistance - 1000.0f) > RemainingTyreDistance 
                && RaceManager.GetNumCarsWantingToPitForTeam(Team) == 0)
            {
                DoPitStop = true;
                NextPitTyres = RaceManager.ChooseBestTyresForWeather(this, RemainingRaceLaps > 3.0f);
            }

            if (Type == ECarType.RemotePlayer && !HasFinishedRace())
            {
                m_boostTime -= dt;
                if (m_boostTime > 0.0f)
                {
                    SetDrivingStyle(EDrivingStyle.Attack);
                }
                else
                {
                    SetDrivingStyle(EDrivingStyle.Neutral);

                    if (m_brake == 0.0f && TyreCondition > 0.2f && (CurrentTyres == ETyreType.Wet || RaceManager.TrackWetness == 0.0f) && !RaceManager.IsSafetyCarActive)
                    {
                        if (m_boostTime < -20f && m_blockedByCar != null
                            && m_blockedByCar.Type != ECarType.SafetyCar
                            && m_blockedByCar.Team != Team
                            && RemainingFuelDistance > RemainingRaceDistance + 1000f
                            && (RemainingTyreLaps > 2f || RemainingTyreDistance > RemainingRaceDistance + 1000f))
                        {
                            m_boostTime = 5f;
                        }
                        else if (RemainingRaceLaps < 1.0f && RemainingFuelLaps > 1.5f)
                        {
                            m_boostTime = 5f;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Five seconds in total of throttle at a speed below 3 retires the car as crashed out. Time
    /// spent moving normally drains the counter at the same rate.
    /// </summary>
    protected void UpdateStuck(float dt)
    {
        if (!m_retired && !HasFinishedRace())
        {
            if (m_accelerator > 0.0f && m_velocity.magnitude < 3.0f)
            {
                m_stuckTime += dt;
                if (m_stuckTime > 5.0f)
                {
                    RaceManager.Commentary.PlayCommentary(ECommentId.CrashedOut, DriverName);
                    RetireFromRace();
                }
            }
            else
            {
                m_stuckTime = Mathf.Max(0.0f, m_stuckTime - dt);
            }
        }
    }

    // The breakdown feedback of each EBreakdownComponentIndex: the feedback ids run in another order.
    static readonly EFeedbackId[] k_breakdownFeedback = { EFeedbackId.BreakdownFrontWing, EFeedbackId.BreakdownRearWing,
        EFeedbackId.BreakdownSuspension, EFeedbackId.BreakdownBrakes, EFeedbackId.BreakdownEngine, EFeedbackId.BreakdownGearbox };

    /// <summary>
    /// Only a car at −1 can break down, and only the first component whose reliability distance it
    /// has passed fails. Setting the index to that component stops further checks until a pit stop
    /// repairs it and sets the index to −2.
    /// </summary>
    protected void UpdateBreakdowns(float dt)
    {
        if (m_breakdownComponentIndex == -1 && !RaceManager.IsFTUE)
        {
            for (int i = 0; i < m_reliability.Length; ++i)
            {
                if (m_reliability[i] < TrackDistance)
                {
                    // It's gone! Double the impact!
                    m_breakdownFactors[i] = F1GameRules.Rules.Reliability.DegradationFactor;
                    m_breakdownComponentIndex = i;
                    if (Type == ECarType.LocalPlayer)
                    {
                        RaceManager.Commentary.PlayFeedback(k_breakdownFeedback[i], MyDriverIndex);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// UpdateDriving calls this at sector and start lines. The number of entries drives
    /// CurrentSectorInLap.
    /// </summary>
    private void finishSector()
    {
        m_sectorTimes.Add(m_raceTime);
        RaceManager.CarHasFinishedSector(this, m_myDriverIndex);
    }

    /// <summary>
    /// Decays the timers, runs UpdateDriving and then UpdateAI, and outside qualifying also updates
    /// tyres, fuel, feedback, stuck checks, breakdowns and sprite layering. Lap time and
    /// engine-mode time are divided by TimeWarp, while race time and the other timers use the raw
    /// dt.
    /// </summary>
    public void RaceUpdate( float dt, bool qualifying)
    {
        m_lapTime += dt / F1GameRules.Rules.TimeWarp; // This timer doesn't stop (but shouldn't count safety car time?)
        
        if ( Type == ECarType.None || !HasFinishedRace() )
        {
            m_raceTime += dt;
        }

        m_pullOver = Mathf.Max(0.0f, m_pullOver - dt);
        m_pitWait = Mathf.Max(0.0f, m_pitWait - dt);
        m_damageCooldown = Mathf.Max(0.0f, m_damageCooldown - dt);
        // Engine-mode time restarts whenever the mode changes. UpdateDriverFeedback waits for 5 s
        // of it before giving fuel prompts.
        if (CurrentEngineMode != m_prevEngineMode)
        {
            m_engineModeTime = 0.0f;
        }
        else
        {
            m_engineModeTime += dt / F1GameRules.Rules.TimeWarp;
        }
        m_prevEngineMode = CurrentEngineMode;

        if (m_carToBlockTime > 0.0f)
        {
            m_carToBlockTime -= dt;
            if (m_carToBlockTime <= 0.0f)
            {
                m_carToBlockTime = 0.0f;
                m_carToBlock = null;
            }
        }
        
        UpdateDriving(dt);

        UpdateAI(dt);

        if ( !qualifying )
        {
            UpdateTyresAndFuel(dt);
            UpdateDriverFeedback();
            UpdateStuck(dt);
            UpdateBreakdowns(dt);

            // Draw order puts the local player's sprites at 4, a remote player's at 2 and all
            // others at 0, with the rank sprite one above its car's sprites.
            int sortingOrder = 0;
            if (Type == ECarType.LocalPlayer)
            {
                sortingOrder = 4;
            }
            else if (Type == ECarType.RemotePlayer)
            {
                sortingOrder = 2;
            }

            foreach (SpriteRenderer renderer in m_sprites)
            { 
                renderer.sortingOrder = sortingOrder;
            }

            if (m_rankSprite != null)
            {
                bool friendly = false;
                if (Type == ECarType.LocalPlayer && m_myDriverIndex == RaceManager.SelectedDriver)
                {
                    friendly = true;
                }
                // Rank sprites are indexed from 0, so rank 1 uses entry 0.
                m_rankSprite.sprite = Palette.Instance.GetRankSprite(m_raceRank - 1, friendly);
                m_rankSprite.sortingOrder = sortingOrder + 1;
            }
        }
    }
    public Vector3 GetCameraFollowPos()
    {
        return this.transform.position;
    }

    /// <summary>
    /// Applies a qualifying result received over the network. Lap 2 with one qualifying lap ends
    /// IsOnQualifyingLap, and the reported time becomes the best lap.
    /// </summary>
    public void UpdateFromNetwork(NetworkPlayer.QualifyDriverData data)
    {
        m_lap = 2;
        m_numQualifyingLaps = 1;
        m_numQualifyingRuns = 0;
        m_bestLapTime = data.LapTime;
        CurrentTyres = data.TyreType;
    }
}
