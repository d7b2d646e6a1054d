/*
 * Drives the in-race HUD. When the screen transitions in, it subscribes to race events through
 * EventRouter, fills in the player and rival panels and points each indicator at its car. Update
 * then polls RaceManager every frame for weather, grip, safety car, the leading team and feedback
 * visibility. Event handlers and button methods show or hide commentary, each driver's feedback
 * and the pit controls, opening one driver's panel while the other is hidden or left closed. The
 * FTUE tutorial is moved on both from Update and from SelectDriver and TogglePitOptions. Two
 * seconds after the race finishes, nextScreen either advances the tutorial or routes to the
 * results screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



public class UIRaceScreen : ZalnoviaScreenBase
{
    /// <summary>
    /// The rival's name, picture and flag count on the rival panel come from this profile's Current
    /// entry.
    /// </summary>
    [SerializeField, Header("Race Screen")]
    private PlayerProfile m_rival = null;

    [SerializeField]
    private Leaderboard m_leaderboard = null;

    [SerializeField]
    private DriverWidget[] m_driverWidgets = null;

    [SerializeField]
    private ZalnoviaButton m_player1Group = null;

    [SerializeField]
    private ZalnoviaButton m_player2Group = null;

    [SerializeField]
    private UICommentary m_uiCommentary = null;

    [SerializeField]
    private UIPopupButton m_pauseButton = null;

    [SerializeField]
    private UIAnimatorToggle m_safetyCarSign = null;

    /// <summary>
    /// Every animator gets the IsLeadboardOpen and ArePitControlsOpen bools each frame from Update.
    /// </summary>
    [SerializeField]
    private Animator[] m_raceStateAnimators = null;


    [SerializeField, Header("Players")]
    private ZalnoviaText m_playerName = null;

    [SerializeField]
    private ZalnoviaText m_playerPoints = null;

    [SerializeField]
    private ZalnoviaImage m_playerPic = null;

    [SerializeField]
    private GameObject m_playerLeading = null;

    [SerializeField]
    private ZalnoviaText m_rivalName = null;

    [SerializeField]
    private ZalnoviaText m_rivalPoints = null;

    [SerializeField]
    private ZalnoviaImage m_rivalPic = null;

    [SerializeField]
    private GameObject m_rivalLeading = null;

	[SerializeField, Header("In-Race Indicators")]
	private UIDriverIndicator m_driver1Indicator = null;

	[SerializeField]
	private UIDriverIndicator m_driver2Indicator = null;

	[SerializeField]
	private UIDriverIndicator m_rival1Indicator = null;

	[SerializeField]
	private UIDriverIndicator m_rival2Indicator = null;

	[SerializeField]
	private UIDriverIndicator m_safetyCarIndicator = null;

    [SerializeField, Header("Driver UI")]
    private UIDriverFeedback m_driver1Feedback = null;

    [SerializeField]
    private UIDriverFeedback m_driver2Feedback = null;

	[SerializeField]
	private UIDrivingStyleControls m_driver1StyleControls = null;

	[SerializeField]
	private UIDrivingStyleControls m_driver2StyleControls = null;

	[SerializeField]
	private UIPitControls m_driver1PitControls = null;

	[SerializeField]
	private UIPitControls m_driver2PitControls = null;

    [SerializeField, Header("Weather")]
    private UIWeatherIndicator m_currentWeather = null;

    [SerializeField]
    private UIWeatherIndicator m_nextWeather = null;

    [SerializeField]
    private ZalnoviaText m_temprature = null;

    [SerializeField]
    private UIRaceRadialValue m_wetness = null;

    [SerializeField]
    private UIRaceRadialValue m_grip = null;

    /// <summary>
    /// The local player's first car, cached at transition-in. UpdateFTUE reads its race time and
    /// tyre condition and skips every step check while it is null.
    /// </summary>
    private AICar car1;

    /// <summary>
    /// The subscriptions are stored in the base class's m_eventSubscriptions list rather than being
    /// kept in this class.
    /// </summary>
    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(OnRaceFinished, MultiplayerEventCode.RaceFinished));
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(OnReceivedDriverFeedback, MultiplayerEventCode.ShowDriverFeedback));
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(OnReceivedCommentary, MultiplayerEventCode.ShowCommentary));
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(OnHideDriverFeedback, MultiplayerEventCode.HideDriverFeedback));
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(OnHideCommentaryAndFeedback, MultiplayerEventCode.HideCommentaryAndFeedback));
        // OpenPitOptions carries the driver index as its payload, which OnGotPitMessage casts to
        // int.
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(OnGotPitMessage, F1EventCode.OpenPitOptions));
        // A race that ended while the footage screen was open moves on now the player is back.
        if (RaceManager.HasPlayerFinished()) OnRaceFinished(null, null);

		m_playerName.text = ZalnoviaSaveManager<Save>.Current.m_playerName;
        m_playerPoints.text = ZalnoviaSaveManager<Save>.Current.FlagTotal().ToString();
        // In the FTUE practice race the rival panel is hidden and its fields are left unfilled, so
        // m_rival is only read when there is a real opponent.
        if (FTUEConfiguration.IsFTUEInPracticeRace())
        {
            m_player2Group.gameObject.SetActive(false);
        }
        else
        {
            m_player2Group.gameObject.SetActive(true);
            m_rivalName.text = m_rival.Current.m_username;
            m_rivalPic.sprite = m_rival.Current.m_profilePic;
            m_rivalPoints.text = m_rival.Current.m_flagCount.ToString();
        }

		// Index 0 and 1 select each team's first and second car, the same numbering the driver
		// handlers below use for driver 1 and driver 2.
		m_driver1Indicator.SetCarToFollow(RaceManager.GetLocalPlayerCar(0));
		m_driver2Indicator.SetCarToFollow(RaceManager.GetLocalPlayerCar(1));
		m_rival1Indicator.SetCarToFollow(RaceManager.GetRivalPlayerCar(0));
		m_rival2Indicator.SetCarToFollow(RaceManager.GetRivalPlayerCar(1));
		m_safetyCarIndicator.SetCarToFollow(RaceManager.GetSafetyCar());

		// The pause button stays hidden while any FTUE step is in progress.
		m_pauseButton.gameObject.SetActive(!FTUEConfiguration.IsFTUEInProgress());
        // These objects are only activated here; whether each panel is showing is then decided by
        // its own Show, Hide and Toggle calls.
        m_driver1Feedback.gameObject.SetActive(true);
        m_driver2Feedback.gameObject.SetActive(true);
        m_driver1PitControls.gameObject.SetActive(true);
        m_driver2PitControls.gameObject.SetActive(true);

        car1 = RaceManager.GetLocalPlayerCar(0);
    }

    private void OnGotPitMessage(Enum enumvalue, object parameter)
    {
        // The payload must be a boxed int; a payload of any other type makes this cast throw.
        var id = (int)parameter;
        OpenStrategyMenu(id);
    }

    /// <summary>
    /// The device back button opens the pause popup after the base handling runs.
    /// </summary>
    public override void OnBackButton()
    {
        base.OnBackButton();
        m_pauseButton.ShowPopup();
    }

    /// <summary>
    /// Reads RaceManager state every frame instead of waiting for change events.
    /// </summary>
    private void Update()
    {
        m_currentWeather.Weather = RaceManager.CurrentWeather;
        m_nextWeather.Weather = RaceManager.NextWeather;
        // The temperature is rounded to whole degrees, so 21.6 is shown as "22°".
        m_temprature.text = string.Format("{0}°", Mathf.RoundToInt(RaceManager.Weather.CurrentTemperature));
        m_wetness.Value = RaceManager.TrackWetness;

        // The grip shown is the temperature curve value multiplied by the soft-tyre friction for
        // the current wetness band. For example, a curve value of 0.9 and a friction of 0.8 give
        // 0.72. A wetness value outside Dry, Damp and Wet leaves the curve value unscaled.
        float trackGrip = F1GameRules.Rules.TemperatureGripScale.Evaluate(RaceManager.Weather.CurrentTemperatureNormalisedToGlobal);
        switch (RaceManager.Track.Wetness)
        {
            case AITrackWetness.Dry:
                trackGrip *= F1GameRules.Rules.TyreFrictionTrackDry.GetValueForTyreType(ETyreType.Soft);
                break;

            case AITrackWetness.Damp:
                trackGrip *= F1GameRules.Rules.TyreFrictionTrackDamp.GetValueForTyreType(ETyreType.Soft);
                break;

            case AITrackWetness.Wet:
                trackGrip *= F1GameRules.Rules.TyreFrictionTrackWet.GetValueForTyreType(ETyreType.Soft);
                break;
        }

        m_grip.Value = trackGrip;

        m_safetyCarSign.SetActive(RaceManager.IsSafetyCarActive);

        // Runs every frame so that a panel holding feedback can be shown once the other driver's
        // panel is no longer visible.
        UpdateDriverFeedback();

        //find out who currently has the lead
        var playerRank = RaceManager.Track.GetTeamRank(Team.Player);
        var opponentRank = RaceManager.Track.GetTeamRank(Team.Opponent);

        // The leading markers show only when neither rank equals 99; otherwise both are hidden.
        // The comparison is strict, so equal ranks mark the rival as leading.
        if (playerRank != 99 && opponentRank != 99)
        {
            bool isPlayerInLead = playerRank < opponentRank;

            m_playerLeading.SetActive(isPlayerInLead);
            m_rivalLeading.SetActive(!isPlayerInLead);
        }
        else
        {
            m_playerLeading.SetActive(false);
            m_rivalLeading.SetActive(false);
        }

        if (FTUEConfiguration.IsFTUEInProgress()) UpdateFTUE();

        // In the practice race both bools are forced false, so the leaderboard and pit layouts
        // never play there. An empty array sets nothing.
        foreach (var animator in m_raceStateAnimators)
        {
            bool isPractice = FTUEConfiguration.IsFTUEInPracticeRace();
            animator.SetBool("IsLeadboardOpen", !isPractice && F1GameRules.ScreenManager.IsPopupOpen(PopupNames.RankingPopup));
            animator.SetBool("ArePitControlsOpen", !isPractice && (m_driver1PitControls.IsVisible || m_driver2PitControls.IsVisible));
        }
    }

    /// <summary>
    /// FTUEConfiguration.Update runs before the step is read. The else-if chain calls Next at most
    /// once per frame. Race_Begin waits on the car's race time, the next three wait steps wait on
    /// time spent in the step, and the tyre wait step waits for tyre condition to fall to the
    /// trigger or below.
    /// </summary>
    private void UpdateFTUE()
    {
        FTUEConfiguration.Update();
        var index = FTUEConfiguration.CurrentFTUEStep();

        if (car1 != null)
        {
            // For example, with a delay of 3 this step advances on the first frame that
            // car1.RaceTime exceeds 3, and it also closes the rankings popup.
            if (index == FTUEStep.Race_Begin && car1.RaceTime > FTUEConfiguration.DelayBeforeShowingControls)
            {
                ZalnoviaScreenManager.ClosePopup(PopupNames.RankingPopup);
                FTUEConfiguration.Next();
            }
            else if (index == FTUEStep.Race_WaitForSwitchDrivers && FTUEConfiguration.TimeInStep > FTUEConfiguration.DelayBeforeShowingSwitchDrivers)
            {
				FTUEConfiguration.Next();
            }
            else if (index == FTUEStep.Race_WaitForCameraRotate && FTUEConfiguration.TimeInStep > FTUEConfiguration.DelayBeforeRotateCamera)
            {
				FTUEConfiguration.Next();
            }
            else if (index == FTUEStep.Race_WaitForCameraToggle && FTUEConfiguration.TimeInStep > FTUEConfiguration.DelayBeforeToggleCamera)
            {
				FTUEConfiguration.Next();
			}
            // Only the wait step advances on worn tyres; the tyre-wear and pit-button steps that
            // follow are left to their own taps.
            else if (index == FTUEStep.Race_WaitForTyresToWearDown && car1.TyreCondition <= FTUEConfiguration.TyreConditionPitStopTrigger)
            {
				FTUEConfiguration.Next();
            }
        }
    }

    //When the race is finished we move on to the winning screen
    private void OnRaceFinished(Enum enumvalue, object parameter)
    {
        Debug.Log("Race Finished fired");
        // Invoke calls nextScreen by its string name after 2 seconds, so renaming that method
        // breaks this without a compile error. Neither parameter is read, which lets
        // OnWillTransitionIn call this handler with nulls.
        Invoke("nextScreen", 2f);
    }

    /// <summary>
    /// Hides the commentary and both drivers' feedback panels together.
    /// </summary>
    private void OnHideCommentaryAndFeedback(Enum enumvalue, object payload)
    {
        m_uiCommentary.Hide();
        m_driver1Feedback.Hide();
        m_driver2Feedback.Hide();
    }

    private void OnHideDriverFeedback(Enum enumvalue, object payload)
    {
        // The payload must be an int. A value of 0 hides driver 1's panel; any other value hides
        // driver 2's.
        int driverID = (int)payload;
        if (driverID == 0)
        {
            m_driver1Feedback.Hide();
        }
        else
        {
            m_driver2Feedback.Hide();
        }
    }

    private void OnReceivedCommentary(Enum enumvalue, object payload)
    {
        //Dont override the final lap commentry display
        if (RaceManager.IsFinalLap) return;

        // The payload must be a PlayingLine, or this cast throws.
        PlayingLine line = (PlayingLine)payload;
        m_uiCommentary.Display(line);
    }

    private void OnReceivedDriverFeedback(Enum enumvalue, object payload)
    {
        //Dont show during pitstop or finallap
        if (m_driver1PitControls.IsVisible || m_driver2PitControls.IsVisible) return;
        if (RaceManager.IsFinalLap || FTUEConfiguration.IsFTUEInPracticeRace()) return;

        PlayingLine line = (PlayingLine)payload;

        // DisplayFeedback loads the line even when the panel stays hidden because the other
        // driver's panel is visible; UpdateDriverFeedback can show it later. A DriverIndex other
        // than 0 or 1 is ignored.
        if (line.DriverIndex == 0)
        {
            m_driver1Feedback.DisplayFeedback(line);

            if (!m_driver2Feedback.IsVisible)
            {
                m_driver1Feedback.Show();
            }
        }

        if (line.DriverIndex == 1)
        {
			m_driver2Feedback.DisplayFeedback(line);

            if (!m_driver1Feedback.IsVisible)
            {
                m_driver2Feedback.Show();
            }
        }
    }

    /// <summary>
    /// Driver 1 has priority. When both panels hold feedback and neither is visible, driver 1's
    /// panel is shown, and driver 2's waits until driver 1's is hidden and no longer has feedback.
    /// </summary>
    void UpdateDriverFeedback()
    {
        //Switch between driver feedbacks
        if (m_driver1Feedback.HasFeedback && !m_driver2Feedback.IsVisible)
        {
            m_driver1Feedback.Show();
        }
        else if (m_driver2Feedback.HasFeedback && !m_driver1Feedback.IsVisible)
        {
            m_driver2Feedback.Show();
        }
    }

    /// <summary>
    /// Called by name through Invoke in OnRaceFinished, so it runs two seconds after the finish.
    /// </summary>
    private void nextScreen()
    {
        if (FTUEConfiguration.IsFTUEInProgress())
        {
            // During the FTUE the race end advances the tutorial instead of leaving the screen.
            // The guard keeps Next from being called past Ended.
            if (FTUEConfiguration.CurrentFTUEStep() < FTUEStep.Ended) FTUEConfiguration.Next();
        }
        else
        {
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceFinishedScreen);
        }
    }

    public override void OnHasTransitionedIn()
    {
        base.OnHasTransitionedIn();
        // Keeps the device screen from dimming or sleeping while the race screen is up.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// The saved m_switchedDriversInFTUE flag makes the tutorial advance only on the first driver
    /// pick made during Race_SwitchDrivers. The SwitchDriver event is routed on every call.
    /// </summary>
    public void SelectDriver(int driver)
    {
        if (!ZalnoviaSaveManager<Save>.Current.m_switchedDriversInFTUE && FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Race_SwitchDrivers)
        {
            ZalnoviaSaveManager<Save>.Current.m_switchedDriversInFTUE = true;
            FTUEConfiguration.Next();
        }

        EventRouter.Global.RouteEvent(MultiplayerEventCode.SwitchDriver, driver);
    }

    public void ForfeitRace()
    {
        // A forfeit pays no gold and costs the series' loss trophies as a negative flag delta. For
        // example, 30 trophies lost on loss gives ApplyPlayerWinnings(0, -30, index).
        int trophies = -SeriesList.Instance.CurrentSeries.m_trophiesLostOnLoss;
        m_leaderboard.ApplyPlayerWinnings(0, trophies, SeriesList.Instance.CurrentSeriesIndex);
        ZalnoviaSingleton<AnalyticsCollector>.Get.UserUpdateEvent();

        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.HomeScreen);
    }

    /// <summary>
    /// Toggles between overview and driver on board mode
    /// </summary>
    public void ToggleCameraMode()
    {
        EventRouter.Global.RouteEvent(F1EventCode.ToggleCamera);
    }


    /// <summary>
    /// Calls SelectDriver first, so opening the strategy menu also switches driver and can advance
    /// the Race_SwitchDrivers step. Unlike TogglePitOptions, this always shows the panel and is not
    /// gated by the FTUE step.
    /// </summary>
    public void OpenStrategyMenu(int driver)
    {
        SelectDriver(driver);
        if (driver == 0)
        {
            m_driver1PitControls.Show();
            m_driver2PitControls.Hide();
        }
        else
        {
            m_driver1PitControls.Hide();
            m_driver2PitControls.Show();
        }

    }

    /// <summary>
    /// Ignored before the Race_PitStopBtn step; on that step a toggle advances the tutorial. Any
    /// driver value other than 0 is treated as driver 2.
    /// </summary>
    public void TogglePitOptions(int driver)
    {
        if (FTUEConfiguration.IsBeforeStep(FTUEStep.Race_PitStopBtn)) return;

        if (driver == 0)
        {
            m_driver1PitControls.Toggle();
            m_driver2PitControls.Hide();
        }
        else
        {
            m_driver1PitControls.Hide();
            m_driver2PitControls.Toggle();
        }

        if (FTUEConfiguration.IsOnStep(FTUEStep.Race_PitStopBtn)) FTUEConfiguration.Next();
    }
}
