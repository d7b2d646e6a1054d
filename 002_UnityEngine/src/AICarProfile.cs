/*
 * Holds the car's setup, pending pit choices, best-lap setup, derived driver and car factors,
 * performance time tables and race consumables. It also provides two test hooks that set the
 * factors directly. UpdatePerformanceProfile fills m_driverFactors, m_carFactors and the two
 * tables from these settings, and the physics, tyre and corner-speed code read them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class AICar : MonoBehaviour
{
    /// <summary>
    /// Test hook: the values are percentages, as the driver's stats are.
    /// </summary>
    public void UpdateDriverProfileForTesting(float braking, float cornering, float smoothness)
    {
        F1GameRulesData rules = F1GameRules.Rules;
        if (rules)
        {
            m_driverFactors.Smoothness = PercentToFactor(smoothness);
            m_driverFactors.BrakingThreshold = LerpPercent(rules.BadDriver.BrakingThreshold, rules.GoodDriver.BrakingThreshold, braking);
            m_driverFactors.CorneringSpeedScale = LerpPercent(rules.BadDriver.CorneringSpeedScale, rules.GoodDriver.CorneringSpeedScale, cornering);
            m_driverFactors.SmoothnessTyreWearScale = LerpPercent(rules.BadDriver.SmoothnessTyreWearScale, rules.GoodDriver.SmoothnessTyreWearScale, smoothness);
            // The overtaking delta is fixed to the good-driver value and BlockingScale is left
            // unchanged. Nothing is set when the rules object is missing.
            m_driverFactors.OvertakingSpeedDelta = rules.GoodDriver.OvertakingSpeedDelta;
        }
    }

    public void UpdateCarProfileForTesting(float engine, float gearbox, float brakes, float suspension, float frontWing, float rearWing, float fuelEfficiency)
    {
        F1GameRulesData rules = F1GameRules.Rules;
        if (rules)
        {
            // Each raw value goes straight into its rules curve, with no breakdown factors
            // applied. Here the front wing feeds low-speed cornering and the rear wing feeds
            // high-speed cornering.
            m_carFactors.TopSpeed = rules.CarComponents.TopSpeed.Sample(engine);
            m_carFactors.Acceleration = rules.CarComponents.Acceleration.Sample(gearbox);
            m_carFactors.Deceleration = rules.CarComponents.Deceleration.Sample(brakes);
            m_carFactors.FuelEfficiency = rules.CarComponents.FuelEfficiency.Sample(fuelEfficiency);
            m_carFactors.LowSpeedCorner = rules.CarComponents.LowSpeedCorner.Sample(frontWing);
            m_carFactors.Grip = rules.CarComponents.MediumSpeedCorner.Sample(suspension);
            m_carFactors.HighSpeedCorner = rules.CarComponents.HighSpeedCorner.Sample(rearWing);
        }
    }

    /// PROFILE ///

    // Persistent...
    public ECarType Type;

    public Team Team;

    public DriversData DriverData;

    public string DriverName => DriverData.Name;

    /// <summary>
    /// Choices queued for the next stop. SetPitStopProfile applies each one that is not None and
    /// then resets it to None.
    /// </summary>
    public EGearing NextPitGearing;

    public EAerodynamics NextPitAerodynamics;

    public ETyreType NextPitTyres;

    /// <summary>
    /// Setup from the best qualifying lap. UpdateDriving saves it, and SetBestLapTuningProfile and
    /// CopyProfile read it.
    /// </summary>
    protected EGearing m_bestLapGearing = EGearing.Neutral;

    protected float m_bestLapGearingFactor = 0.5f;

    protected EAerodynamics m_bestLapAerodynamics = EAerodynamics.Neutral;

    protected float m_bestLapAerodynamicsFactor = 0.5f;

    protected ETyreType m_bestLapTyres = ETyreType.Soft;

    public ETyreType CurrentTyres = ETyreType.Soft;

    public EAerodynamics CurrentAerodynamics = EAerodynamics.Neutral;

    /// <summary>
    /// A blend from 0 to 1, used only when CurrentAerodynamics is Manual; CurrentGearingFactor
    /// works the same way for Manual gearing.
    /// </summary>
    public float CurrentAerodynamicsFactor = 0.5f;

    public EGearing CurrentGearing = EGearing.Neutral;

    public float CurrentGearingFactor = 0.5f;

    public EDrivingStyle CurrentDrivingStyle = EDrivingStyle.Neutral;

    public EEngineMode CurrentEngineMode = EEngineMode.Neutral;

    /// <summary>
    /// The track-point type InitRace searches for to find this car's pit stop point.
    /// </summary>
    public AITrackPoint.EType MyPitStopType = AITrackPoint.EType.PitPlayer1;

    // Derived

    protected float m_accelFactor = 0.5f;

    /// <summary>
    /// Drag divides acceleration and multiplies deceleration in the band lookups; the downforce
    /// scale multiplies lift in CalculateDownforce.
    /// </summary>
    protected float m_dragScale = 1.0f;

    protected float m_downForceScale = 1.0f;

    // Driver Performance Factors (read from save file + race data)...
    protected struct DriverFactors
    {
        public float Smoothness; // 0 - 1
        // Rules...
        public float BrakingThreshold;
        public float CorneringSpeedScale;
        public float OvertakingSpeedDelta;
        public float SmoothnessTyreWearScale;
        /// <summary>
        /// Blend weight that AvoidObstacles uses toward a car being blocked; it also raises the
        /// lateral rate up to double.
        /// </summary>
        public float BlockingScale;
    };

    // Car Component Performance Factors (from design + damage)...
    protected struct CarFactors
    {
        public float TopSpeed;
        public float Acceleration;
        public float Deceleration;
        public float FuelEfficiency;
        // Corners. Need to be careful about low/med/high names used... Go with this...
        public float LowSpeedCorner;
        /// <summary>
        /// The medium-speed cornering value, which scales tyre friction on every wheel rather than
        /// one speed band.
        /// </summary>
        public float Grip;
        public float HighSpeedCorner;
    };

    protected DriverFactors m_driverFactors;
    protected CarFactors m_carFactors;


    /// EFFECT ///

    // Performance derived from multiple sources (driver, world-position, other cars)...
    // applied every frame...
    protected float[] m_accelSpeedTime = { 0.0f, 2.4f, 4.4f, 8.4f, 15.0f }; // IN METERS
    /// <summary>
    /// Both tables need five entries for the band lookups' 399 kph clamp. Index 0 is never
    /// rewritten and stays 0 as the base. UpdatePerformanceProfile replaces the other entries, so
    /// these start values apply only until it first runs.
    /// </summary>
    protected float[] m_decelSpeedTime = { 0.0f, 1.0f, 2.0f, 3.0f, 4.0f };

    /// <summary>
    /// −1 means the car may break down, −2 means it never will, and 0 or more is the component that
    /// has broken.
    /// </summary>
    protected int m_breakdownComponentIndex;
    protected bool m_doPitStop;
    /// <summary>
    /// Seconds left in the current pit stop; while it is above 0 the car brakes fully and is held
    /// still. float.MaxValue keeps the safety car parked until UpdateAI clears it.
    /// </summary>
    protected float m_doingPitStop;
    /// <summary>
    /// Per component, the track distance at which that component fails; StartRace rolls these
    /// values.
    /// </summary>
    protected float[] m_reliability = new float[(int)EBreakdownComponentIndex.Count];
    /// <summary>
    /// A broken component's entry is set to the rules' degradation factor and passed into the
    /// loadout getters in UpdatePerformanceProfile.
    /// </summary>
    protected float[] m_breakdownFactors = new float[(int)EBreakdownComponentIndex.Count]; // all 1 if no breakdown...

    // Race state...
    public float TyreCondition = 1.0f;

    /// <summary>
    /// Fuel and TyreCondition both run from 1 when full or fresh down to 0. Each is multiplied by
    /// its range to give the remaining distance.
    /// </summary>
    public float Fuel = 1.0f;

    /// <summary>
    /// Race times recorded at each sector line; cleared at the start of a race or qualifying.
    /// </summary>
    protected List<float> m_sectorTimes = new List<float>();
}
