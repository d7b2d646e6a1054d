/*
 * Runs one simulated qualifying lap of an AI car on an AI track found in the active scene, and
 * writes the lap time, tyre life, fuel life and full-throttle share back into the same data
 * object. The serializable classes only group the inspector settings and results. DoLap copies the
 * setup, component and driver values into a temporary AICar, steps the track at a fixed rate until
 * the lap ends, and then removes the car. Each result keeps its absolute value in x and its change
 * since the previous call in y, so repeated calls can compare setups.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Only sort out calculations
/// </summary>

[System.Serializable]
public class AICarTweakerSetup
{
	public ETyreType				Tyres = ETyreType.Soft;
	public EAerodynamics			Aerodynamics = EAerodynamics.Neutral;
	public EGearing					Gearing = EGearing.Neutral;
	public EEngineMode				EngineMode = EEngineMode.Neutral;
}

[System.Serializable]
public class AICarTweakerCar
{
	[Range(0.0f,400.0f)] public float		Engine = 0.0f;
	[Range(0.0f,400.0f)] public float		Brakes = 0.0f;
	[Range(0.0f,400.0f)] public float		Gearbox = 0.0f;
	[Range(0.0f,400.0f)] public float		Suspension = 0.0f;
	[Range(0.0f,400.0f)] public float		FrontWing = 0.0f;
	[Range(0.0f,400.0f)] public float		RearWing = 0.0f;
	[Range(0.0f,400.0f)] public float		FuelEfficiency = 0.0f;
}

[System.Serializable]
public class AICarTweakerDriver
{
	[Range(0.0f,100.0f)] public float		Braking;
	[Range(0.0f,100.0f)] public float		Cornering;
	[Range(0.0f,100.0f)] public float		Smoothness;
}

[System.Serializable]
public class AICarTweakerTrack
{
	public AITrackWetness					Wetness = AITrackWetness.Dry;
	[Range(0.0f,1.0f)] public float			TyreCondition = 1.0f;
}

[System.Serializable]
public class AICarTweakerData
{
	public AICarTweakerSetup				CarSetup = new AICarTweakerSetup();
	public AICarTweakerCar					CarComponents = new AICarTweakerCar();
	public AICarTweakerDriver				Driver = new AICarTweakerDriver();
	public AICarTweakerTrack				Track = new AICarTweakerTrack();

	[Header("Results")]
	public Vector2							LapTime = new Vector2();							// x: absolute, y: delta since last test
	public Vector2							TyreLife = new Vector2();							// x: absolute, y: delta since last test
	public Vector2							FuelLife = new Vector2();							// x: absolute, y: delta since last test
	public float							TimeAtFullThrottle = 0.0f;
}

public class AICarTweaker : MonoBehaviour
{
	/// <summary>
	/// This is both the input and the output of DoLap; results persist between calls, which is what
	/// gives the y deltas their meaning.
	/// </summary>
	public AICarTweakerData					Setup = new AICarTweakerData();

	///////////////////////////////////////////////////////////////////////////

	public void DoLap ()
	{
		AITrack		track = null;

		GameObject[]	roots = SceneManager.GetActiveScene().GetRootGameObjects();

		if (roots != null)
		{
			// Later roots overwrite earlier ones, so when several roots hold tracks, the first
			// AITrack under the last such root is used.
			foreach (GameObject root in roots)
			{
				var		rootTracks = root.GetComponentsInChildren<AITrack>();

				if (rootTracks.Length > 0)
				{
					track = rootTracks[0];
				}
			}
		}

		if (track == null)
		{
			return;
		}

		if (F1GameRules.Rules == null)
			return;

		// The car exists only for this lap; the finally block destroys it again even if the lap
		// throws.
		var		car = gameObject.AddComponent<AICar>();

		try
		{
			track.Wetness = Setup.Track.Wetness;
			track.Bake();

			car.CurrentTyres = Setup.CarSetup.Tyres;
			car.CurrentAerodynamics = Setup.CarSetup.Aerodynamics;
			car.CurrentGearing = Setup.CarSetup.Gearing;
			car.CurrentEngineMode = Setup.CarSetup.EngineMode;

			car.UpdateDriverProfileForTesting (Setup.Driver.Braking, Setup.Driver.Cornering, Setup.Driver.Smoothness);
			car.UpdateCarProfileForTesting (Setup.CarComponents.Engine, Setup.CarComponents.Gearbox, Setup.CarComponents.Brakes, Setup.CarComponents.Suspension, Setup.CarComponents.FrontWing, Setup.CarComponents.RearWing, Setup.CarComponents.FuelEfficiency);
			// Combine the two lots of values
			car.UpdatePerformanceProfile();

			car.InitComponent(track);
			car.StartQualify ();

			car.TyreCondition = Setup.Track.TyreCondition;

			// Tyre and fuel life are sampled from the freshly started car before the lap runs, not
			// after it.
			Setup.TyreLife.y = car.RemainingTyreLaps - Setup.TyreLife.x;
			Setup.TyreLife.x = car.RemainingTyreLaps;
			Setup.FuelLife.y = car.RemainingFuelLaps - Setup.FuelLife.x;
			Setup.FuelLife.x = car.RemainingFuelLaps;
			Setup.TimeAtFullThrottle = 0.0f;

			// The loop stops when the car leaves its qualifying lap, or once its lap time passes
			// 120 s, so a lap that never completes still ends.
			while (car.IsOnQualifyingLap)
			{
				track.RaceFixedUpdate(0.03333f, false);
				track.RaceUpdate(0.03333f, true, true);

				// Counted in lap-time seconds, which run slower than the step by the rules' TimeWarp.
				if (car.IsAtFullThrottle)
				{
					Setup.TimeAtFullThrottle += 0.03333f / F1GameRules.Rules.TimeWarp;
				}

				if (car.CurrentLapTime > 120.0f)
					break;
			}

			// This converts seconds into a percentage of the lap: for example, 30 s at full
			// throttle over a 90 s lap gives 33.3.
			Setup.TimeAtFullThrottle = (100.0f*Setup.TimeAtFullThrottle) / car.LastLapTime;

			float		delta = car.LastLapTime - Setup.LapTime.x;
			
			// Changes under 0.034 s, just over one 0.03333 step, count as zero and leave x
			// unchanged: with x at 80.00, a new 80.02 gives a delta of 0 and x stays 80.00, while
			// 80.50 gives a delta of 0.5 and x becomes 80.50.
			if (Mathf.Abs(delta) < 0.034f)
			{
				delta = 0.0f;
			}

			Setup.LapTime.y = delta;
			Setup.LapTime.x = Setup.LapTime.x + delta;
		}
		finally
		{
			// The track is left with no registered cars, whatever happened during the lap. The car
			// goes first: its OnDisable unregisters it, which fails on an already cleared list.
			DestroyImmediate(car);
			track.UnregisterAllCars();
		}
	}
}
