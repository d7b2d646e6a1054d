/*
 * A designer-editable asset, created from the F1/Game Rules menu, that gathers the simulation's
 * tuning numbers: gearing and braking per speed band, tyre friction and wear, fuel range,
 * aerodynamics, driver skill, components, damage, wetness per weather, time scaling, tracks and
 * crate timers. It has no methods, so a value matters only where other code reads it. Values saved
 * in an asset instance replace these initializers.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName="F1/Game Rules")]
public class F1GameRulesData : ScriptableObject
{
	/// <summary>
	/// Each KphValue holds one number per speed band of 100, 200, 300 and 400 kph. Both gearing
	/// tables grow with speed, most steeply above 300.
	/// </summary>
	public KphValue GearingAccel = new KphValue { Kph_100 = 2.1f, Kph_200 = 3.8f, Kph_300 = 9.4f, Kph_400 = 17.0f };
	public KphValue GearingSpeed = new KphValue { Kph_100 = 2.4f, Kph_200 = 4.4f, Kph_300 = 8.4f, Kph_400 = 15.0f };
	public KphValue Braking = new KphValue { Kph_100 = 1f, Kph_200 = 2f, Kph_300 = 3f, Kph_400 = 4f };

	[Tooltip("How much score will each rank grant its player. Element 1 = First place, Element 14 = Last Place")]
	public int[] RankScores = new int[15];
	
	[Header("Tyre Friction Modifiers")]
	public TyreValue TyreFrictionTrackDry = new TyreValue { Soft = 1.0f, Medium = 0.98f, Hard = 0.96f, Intermediate = 1f, Wet = 1.0f };
	public TyreValue TyreFrictionTrackDamp = new TyreValue { Soft = 0.85f, Medium = 0.83f, Hard = 0.81f, Intermediate = 0.95f, Wet = 0.95f };	
	public TyreValue TyreFrictionTrackWet = new TyreValue { Soft = 0.65f, Medium = 0.63f, Hard = 0.61f, Intermediate = 0.8f, Wet = 0.9f };
	public TyreValue TyreFrictionGravel = new TyreValue { Soft = 0.4f, Medium = 0.4f, Hard = 0.4f, Intermediate = 0.4f, Wet = 0.4f};
	public TyreValue TyreFrictionGrass = new TyreValue { Soft = 0.3f, Medium = 0.3f, Hard = 0.3f, Intermediate = 0.3f, Wet = 0.3f};
	public TyreValue WornTyreFrictionScale = new TyreValue { Soft = 0.9f, Medium = 0.9f, Hard = 0.9f, Intermediate = 0.9f, Wet = 0.9f};
	
	[Tooltip("Scaling of tyres grip according to current temperature. 0 = no grip, 1 = normal grip, 2 = better grip")]
	[Header("Tyre Temperature Effects")]
	public AnimationCurve TemperatureGripScale = new AnimationCurve( new Keyframe( 0, 1 ), new Keyframe( 1, 1 ) );
	[Tooltip("Scaling of tyres wear according to current temperature. 0 = no wear, 1 = normal wear, 2 = double wear rate")]
	public AnimationCurve TemperatureWearScale = new AnimationCurve( new Keyframe( 0, 1 ), new Keyframe( 1, 1 ) );

	[Header("Tyres Lifetime (Wear)")]
	public TyreValue TyreRangeKM_DrivingConserve = new TyreValue{ Soft = 11, Medium = 16, Hard = 21, Intermediate = 17, Wet = 14 };
	public TyreValue TyreRangeKM_DrivingNeutral = new TyreValue{ Soft = 10, Medium = 15, Hard = 20, Intermediate = 16, Wet = 13 };
	public TyreValue TyreRangeKM_DrivingAttack = new TyreValue{ Soft = 7, Medium = 12, Hard = 17, Intermediate = 13, Wet = 10 };	

	
	[Header("Engine Types Settings")]
	public TyreValue FuelRangeKM_EngineLow = new TyreValue{ Soft = 30, Medium = 35, Hard = 40, Intermediate = 35, Wet = 30 };
	public TyreValue FuelRangeKM_EngineNeutral = new TyreValue{ Soft = 25, Medium = 30, Hard= 35, Intermediate = 30, Wet = 25 };
	public TyreValue FuelRangeKM_EngineOvertake = new TyreValue{ Soft = 20, Medium = 25, Hard = 30, Intermediate = 25, Wet = 20  };
	public EngineModeValue EngineModePowerScale = new EngineModeValue{ Low = 0.8f, Neutral = 1f, Overtake = 1.2f };

	public DrivingStyleValue DrivingStyleOvertakeDistance = new DrivingStyleValue{ Conserve = 1f, Neutral = 1.1f, Attack = 1.5f };
	public DrivingStyleValue DrivingStyleGripScale = new DrivingStyleValue{ Conserve = 1f, Neutral = 1f, Attack = 1.5f };


	[Header("Aerodynamics")]
	public AerodynamicsValue Drag = new AerodynamicsValue { TightCorners = 1.4f, Corners = 1.3f, Neutral = 1.2f, Straights = 1.1f, LongStraights = 1.0f };
	public AerodynamicsValue Downforce = new AerodynamicsValue { TightCorners = 1.2f, Corners = 1.1f, Neutral = 1.0f, Straights = 0.9f, LongStraights = 0.8f };

	/// <summary>
	/// Two driver profiles at opposite ends. The bad one has a larger OvertakingSpeedDelta (20
	/// against 8), a 1.5 tyre-wear scale and a BlockingScale of 0.
	/// </summary>
	public DriverValues BadDriver = new DriverValues { BrakingThreshold = 0.5f, CorneringSpeedScale = 0.9f, OvertakingSpeedDelta = 20, SmoothnessTyreWearScale = 1.5f, BlockingScale = 0.0f };
	public DriverValues GoodDriver = new DriverValues { BrakingThreshold = 0.95f, CorneringSpeedScale = 1.0f, OvertakingSpeedDelta = 8, SmoothnessTyreWearScale = 1f, BlockingScale = 1.0f };


	[Header("Car Components")]
	public CarComponentValues CarComponents = new CarComponentValues();
	public CarReliability Reliability = new CarReliability{ MinRandom = 4, MaxRandom = 5, DegradationFactor = 0.5f };

	public CarDamage DamageSetup = new CarDamage { Health = 100, MinDamageThreshold = 100f, CooldownDuration = 2f, ImpactDamageScale = 0.3f, AttackModeDamageScale = 1.5f };

    [Tooltip("Wetness Rate for Sunny - negative = getting dry, positive = getting wet")]
    [Header("Track Wetness")]
    public float SunnyWetnessRate = -1;

    [Tooltip("Wetness Rate for Partly Cloudy - negative = getting dry, positive = getting wet")]
    public float PartlyCloudyWetnessRate = -1;

    [Tooltip("Wetness Rate for Cloudy - negative = getting dry, positive = getting wet")]
    public float CloudyWetnessRate = -0.5f;

    [Tooltip("Wetness Rate for Light Rain - negative = getting dry, positive = getting wet")]
    public float LightRainWetnessRate = 0.5f;

    [Tooltip("Wetness Rate for Heavy Rain - negative = getting dry, positive = getting wet")]
    public float HeavyRainWetnessRate = 1;

    [Tooltip("How fast will the qualify race go")]
	[Header("Qualification")]
	public float QualifyingTimeWarp = 10f;

	[Tooltip("How long after all drivers qualified should the race begin (in seconds)")]
	public float QualificationEndCountdown = 10;

	[Tooltip("Weather for qualifying race")]
	public WeatherType QualificationWeather = WeatherType.PartlyCloudy;

	[Tooltip("Scale the time of the race - higher is faster")]
    [Header("Tracks")]
    public float TimeWarp = 1.5f;

	public float TimeToRemoveRetiredCar = 15f;

	/// <summary>
	/// Track assets offered by the game. Each F1TrackData loads its own prefab on demand.
	/// </summary>
	public List<F1TrackData> Tracks = new List<F1TrackData>();

    [Tooltip("Time interval between each car crossing the finish line during auto qualifying")]
    public float SlowMoFinishInterval = 1f;


    [Tooltip("Time to unlock a Free crate - in hours")]
	[Header("Crates")]
	public float HoursToUnlockFreeCrate = 4;

	[Tooltip("Time to unlock a Standard crate - in hours")]
	public float HoursToUnlockStandardCrate = 3;

	[Tooltip("Time to unlock a Gold crate - in hours")]
	public float HoursToUnlockGoldCrate = 8;

	[Tooltip("Time to unlock an Epic crate - in hours")]
	public float HoursToUnlockEpicCrate = 12;
}
