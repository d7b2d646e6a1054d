/*
 * Defines the tutorial steps and a configuration asset that walks the player through them, with
 * the current step stored as an int in the save data. Next and GoToStep first close the current
 * step's config, firing completion analytics and closing overlays. They then change and save the
 * step and set up the new one: begin analytics, next screen, timer reset and the FTUEAdvanced
 * event. Increment and Decrement move between neighbouring enum values, skipping gaps in the
 * numbering. Init must run before any static member that reads the configuration.
 */
using UnityEngine;
using ZalnoviaEngine;

public enum FTUEStep
{
    Intro,
    /// <summary>
    /// Values are spaced out and steps are ordered by value, so IncrementFTUE goes from
    /// Qualify_Intro (10) to Qualify_Setup (20), not to 11.
    /// </summary>
    Qualify_Loading = 7,
    Qualify_Intro = 10,
    Qualify_Setup = 20,
    Qualify_PickTyres = 40,
    Qualify_MechanicsIntro = 50,
    Qualify_MechanicBars = 60,
    Qualify_Aerodynamics = 70,
    Qualify_Gearing = 80,
    Qualify_SendOut = 90,
    Qualify_WatchLap = 100,
    Qualify_NowOtherDriver = 110,
    Qualify_SetUpOtherDriver = 120,
    Qualify_Standings = 130,
    Race_Begin = 200,
    Race_FuelInfo = 205,
    Race_SpeedControls = 210,
    Race_WaitForSwitchDrivers = 220,
    Race_SwitchDrivers = 240,
    Race_WaitForCameraRotate = 250,
    Race_CameraRotate = 255,
    Race_WaitForCameraToggle = 256,
    Race_CameraToggle = 257,
    Race_WaitForTyresToWearDown = 260,
    Race_TyreWear = 270,
    Race_PitStopBtn = 280,
    Race_SwapTyres = 290,
    Race_DriverPitting = 300,
    Race_NormalPlay = 310,
    Race_CompleteFireworks = 400,
    NewRace_RaceBtn = 500,
    NewRace_1v1 = 510,
    NewRace_NextSeries = 520,
    NewRace_Series1 = 530,
    NewRace_Matchmaking = 540,
    NewRace_Loading = 550,
    NewRace_Rival = 610,
    NewRace_BeatRival = 620,
    Ended = 1000
}

public class FTUEConfiguration : ScriptableObject {
	static FTUEConfiguration m_instance = null;
    /// <summary>
    /// Seconds since the current step was set up. It advances only when the static Update is called
    /// each frame.
    /// </summary>
    static float m_stepTimer = 0;

	[SerializeField]
	FTUEStep m_firstStep;

    [SerializeField]
    [Header("FTUE Steps")]
    FTUEStepConfig[] m_stages;

    [SerializeField]
    [Tooltip("Time since race start to show the engine controls")]
    float m_delayBeforeShowingControls = 5;

    [SerializeField]
    [Tooltip("Time since setting engine type to show the Switch Drivers step")]
    float m_delayBeforeShowingSwitchDrivers = 5;

    [Tooltip("Time betweem setting engine type to rotate Camera")]
    [SerializeField]
    float m_delayBeforeCameraRotate = 5;

    [Tooltip("Time betweem rotating camera to toggle view mode")]
    [SerializeField]
    float m_delayBeforeCameraMode = 2;

    [SerializeField]
    [Tooltip("Tyres conditions have to be below to trigger the Pit Stop step")]
    [Range(0f, 1f)]
	float m_tyreConditionPitStopTrigger = 0.5f;

	[SerializeField]
	[Tooltip("Number of laps in the FTUE practice race")]
	int m_practiceRaceLaps = 3;

    public static float TimeInStep { get { return m_stepTimer; } }
	/// <summary>
	/// These read m_instance, so Init must have been called first.
	/// </summary>
	public static int FTUEPracticeRaceLaps { get { return m_instance.m_practiceRaceLaps; } }
	public static float DelayBeforeShowingControls { get { return m_instance.m_delayBeforeShowingControls; } }
	public static float DelayBeforeShowingSwitchDrivers { get { return m_instance.m_delayBeforeShowingSwitchDrivers; } }
	public static float DelayBeforeRotateCamera { get { return m_instance.m_delayBeforeCameraRotate; } }
	public static float DelayBeforeToggleCamera { get { return m_instance.m_delayBeforeCameraMode; } }
	public static float TyreConditionPitStopTrigger { get {  return m_instance.m_tyreConditionPitStopTrigger; } }

	static FTUEStepConfig GetConfig(FTUEStep step)
	{
		// Returns the first config whose m_step matches; any later duplicates are ignored.
		foreach(var config in m_instance.m_stages)
		{
			if(config.m_step == step)
			{
				return config;
			}
		}

		Debug.LogError("Aborting FTUE: No screen name set up for FTUE stage " + step);
		// A missing config ends the tutorial and falls back to the Ended config, so m_stages must
		// contain an entry for Ended.
		ZalnoviaSaveManager<Save>.Current.m_ftueStep = (int)FTUEStep.Ended;
		return GetConfig(FTUEStep.Ended);
	}
    
	/// <summary>
	/// Anything before the new-race steps (the tutorial qualifying and race) restarts from the first
	/// step. Otherwise it steps back until it reaches a step marked resumable. The step reached is not
	/// saved here.
	/// </summary>
	public static void Resume()
	{
		if(CurrentFTUEStep() < FTUEStep.NewRace_RaceBtn)
		{
			Restart();
			return;
		}else
		{
			// The loop stops at 0 (Intro) even if that step is not resumable.
			while(ZalnoviaSaveManager<Save>.Current.m_ftueStep > 0)
			{
				if(GetConfig(CurrentFTUEStep()).m_canResumeFromHere)
					break;
				else
					DecrementFTUE();
			}
		}
        
		GetConfig(CurrentFTUEStep()).PrepareNextScreen();
	}

	public static void Restart()
	{
		// Sets the saved step to the configured first step, which need not be Intro, and saves
		// before preparing its screen.
		ZalnoviaSaveManager<Save>.Current.m_ftueStep = (int)m_instance.m_firstStep;
		ZalnoviaSaveManager<Save>.Current.m_switchedDriversInFTUE = false;	// Reset for the qualifying race
		SaveManager.Save();
        
		var config = GetConfig(CurrentFTUEStep());
        m_stepTimer = 0;
        LogAnalyticsStep();
		config.PrepareNextScreen();
	}

	public void Init()
	{
		m_instance = this;
	}

    public static void Update() {
        m_stepTimer += Time.deltaTime;
    }

    /// <summary>
    /// Ends the tutorial and saves at once, then routes to the home screen without closing the
    /// current step's overlays.
    /// </summary>
    public void Skip ()
    {
        ZalnoviaSaveManager<Save>.Current.m_ftueStep = (int)FTUEStep.Ended;
        ZalnoviaSaveManager<Save>.Current.m_switchedDriversInFTUE = true;
        SaveManager.Save();
        
        ZalnoviaSingleton<AnalyticsCollector>.Get.SkipFTUE();

        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.HomeScreen);
    }

	public static void GoToStep(FTUEStep step)
	{
		CloseCurrentStep();
		// Unlike Next, this can jump to any value, including one with no config, which GetConfig
		// then turns into Ended.
		ZalnoviaSaveManager<Save>.Current.m_ftueStep = (int)step;
		SaveManager.Save();
		SetupCurrentStep();
	}

	public static void OnTrackLoaded()
	{
		RaceManager.SetRaceMode(GetConfig(CurrentFTUEStep()).m_raceMode);
	}

	public static void Next()
	{
		// The old step is closed before incrementing, so its own config supplies the completion
		// event and overlays.
		CloseCurrentStep();
		IncrementFTUE();
		SetupCurrentStep();
	}

	static void CloseCurrentStep()
	{
		FTUEStepConfig stage = GetConfig(CurrentFTUEStep());

		if(!string.IsNullOrEmpty(stage.m_analyticsEventOnComplete))
		{
			ZalnoviaSingleton<AnalyticsCollector>.Get.CustomEvent(stage.m_analyticsEventOnComplete);
		}
		stage.CloseOverlays();
	}

	static void SetupCurrentStep()
	{
		FTUEStepConfig newStage = GetConfig(CurrentFTUEStep());

		if(!string.IsNullOrEmpty(newStage.m_analyticsEventOnBegin))
		{
			ZalnoviaSingleton<AnalyticsCollector>.Get.CustomEvent(newStage.m_analyticsEventOnBegin);
		}

		LogAnalyticsStep();

		newStage.PrepareNextScreen();
        // The timer is reset after PrepareNextScreen and before the FTUEAdvanced event, so
        // listeners see TimeInStep at zero.
        m_stepTimer = 0;

        EventRouter.Global.RouteEvent(F1EventCode.FTUEAdvanced, CurrentFTUEStep());
	}

    public static void LogAnalyticsStep ()
    {
        // Both arguments come from the same saved value, one as an int and one as an FTUEStep.
        int stage = ZalnoviaSaveManager<Save>.Current.m_ftueStep,
            currentStep = (int)CurrentFTUEStep();
        ZalnoviaSingleton<AnalyticsCollector>.Get.FTUEStep (stage, (FTUEStep)currentStep);
    }

    public static void OpenOverlays()
	{
		GetConfig(CurrentFTUEStep()).AddOverlaysToCurrentScreen();
	}
    
	public static FTUEStep CurrentFTUEStep() {
		return (FTUEStep)ZalnoviaSaveManager<Save>.Current.m_ftueStep;
	}
    
	public static bool IsBeforeStep(FTUEStep step) {
		return CurrentFTUEStep() < step;
	}
    
	public static bool IsOnStep(FTUEStep step) {
		return CurrentFTUEStep() == step;
	}
    
	public static bool IsFTUEInProgress() {
        // HasInstance is checked first, so this can be asked before a save exists and returns
        // false then.
        return ZalnoviaSaveManager<Save>.HasInstance &&  ZalnoviaSaveManager<Save>.Current.m_ftueStep < (int)FTUEStep.Ended;
	}
    
	public static bool IsFTUEInPracticeRace() {
		// Steps below Race_CompleteFireworks (400) are the tutorial qualifying and practice race.
		return ZalnoviaSaveManager<Save>.Current.m_ftueStep < 400;
	}
    
	public static void DecrementFTUE(){
		FTUEStep currentStep = (FTUEStep)ZalnoviaSaveManager<Save>.Current.m_ftueStep;
		// Enum.GetValues returns the steps sorted by value, so index order matches step order.
		FTUEStep [] enumArray = ((FTUEStep[])System.Enum.GetValues (typeof(FTUEStep)));
		int shiftedIndex = System.Array.IndexOf (enumArray, currentStep) - 1;
		// A value that is not a defined step gives index -1, or -2 after the shift. That falls
		// back to the first enum value, Intro, not to m_firstStep.
		FTUEStep newIteration = enumArray.Length == shiftedIndex || shiftedIndex < 0 ? enumArray[0] : enumArray[shiftedIndex];
		ZalnoviaSaveManager<Save>.Current.m_ftueStep = (int)newIteration;
	}
    
	public static void IncrementFTUE(){
		FTUEStep currentStep = (FTUEStep)ZalnoviaSaveManager<Save>.Current.m_ftueStep;
		FTUEStep [] enumArray = ((FTUEStep[])System.Enum.GetValues (typeof(FTUEStep)));
		int shiftedIndex = System.Array.IndexOf (enumArray, currentStep) + 1;
		// At Ended the step stays Ended, and an undefined value gives index -1 + 1 = 0, which
		// moves to Intro. Unlike DecrementFTUE, this saves.
		FTUEStep newIteration = enumArray.Length == shiftedIndex ? enumArray[enumArray.Length - 1] : enumArray[shiftedIndex];
		ZalnoviaSaveManager<Save>.Current.m_ftueStep = (int)newIteration;
		SaveManager.Save();
        Debug.Log("FTUE now at stage " + CurrentFTUEStep());
	}

	[ContextMenu("Sync stages IDs to Steps")]
	void sync ()
	{
		foreach (var s in m_stages) {
			// Copies each step's enum name into its id; run from the inspector context menu.
			s.id = s.m_step.ToString ();
		}
	}
}
