using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Controller for the Auto Qualifying Screen.
/// </summary>
public class UIAutoQualifyingScreen : ZalnoviaScreenBase
{
    // Both player and rival profiles assigned in the inspector.
    [SerializeField] [Header("UIAutoQualifyingScreen")] private PlayerProfile m_playerProfile;
    [SerializeField] private PlayerProfile m_rivalProfile;

    [SerializeField] private CinemachineTargetGroup m_cameraTarget;

    [SerializeField] private GameObject m_trackDiagram;
    [SerializeField] private CinemachineVirtualCamera m_followCamera;
    [SerializeField] private CinemachineVirtualCamera m_finishLineCamera;
    [SerializeField] private Camera m_qualifyCamera;
    [SerializeField] private UIDriverIndicator m_indicatorDriver0;
    [SerializeField] private UIDriverIndicator m_indicatorDriver1;
    [SerializeField] private ZalnoviaTextPro m_seriesName;

    // Start Race Screen
    [SerializeField] [Header("Start Race Screen")] private GameObject m_startRaceScreen;
    [SerializeField] private UIWeatherIndicator m_weatherQualify;
    [SerializeField] private UIWeatherIndicator m_weatherRace;
    [SerializeField] private UIButtonSpawner m_readyButton;
    [SerializeField] private UIButtonSpawner m_cancelReadyButton;

    // Results Screen
    [SerializeField] [Header("Results Screen")] private GameObject m_resultsScreen;
    [SerializeField] private UIQualifyingDriver m_playerDriver0Results;
    [SerializeField] private ZalnoviaAnimatedUI m_tabPlayerDriver0;
    [SerializeField] private UIQualifyingDriver m_playerDriver1Results;
    [SerializeField] private ZalnoviaAnimatedUI m_tabPlayerDriver1;
    [SerializeField] private ZalnoviaText m_rivalIsReady;
    [SerializeField] private string m_rivalIsReadyText;
    [SerializeField] private ZalnoviaText m_rivalIsNotReady;
    [SerializeField] private string m_rivalIsNotReadyText;

    // Tyres
    [SerializeField] [Header("Results Screen - Tyres")] private GameObject m_softTyresHighlight;
    [SerializeField] private ZalnoviaText m_durabilitySoft;
    [SerializeField] private GameObject m_hardTyresHighlight;
    [SerializeField] private ZalnoviaText m_durabilityHard;
    [SerializeField] private GameObject m_wetTyresHighlight;
    [SerializeField] private ZalnoviaText m_durabilityWet;

    // Player
    [Header("Player")]
    [SerializeField] private GameObject m_player;
    [SerializeField] private UIQualifyingDriver m_playerDriver0;
    [SerializeField] private UIQualifyingDriver m_playerDriver1;
    [SerializeField] private ZalnoviaImage m_playerPic;
    [SerializeField] private ZalnoviaText m_playerName;

    // Rival
    [SerializeField] [Header("Rival")] private GameObject m_rival;
    [SerializeField] private UIQualifyingDriver m_rivalDriver0;
    [SerializeField] private UIQualifyingDriver m_rivalDriver1;
    [SerializeField] private ZalnoviaImage m_rivalPic;
    [SerializeField] private ZalnoviaText m_rivalName;
    [SerializeField] private float m_delayBeforeHidingResults = 2f;

    private AICar m_playerCar0;
    private AICar m_playerCar1;
    private AICar m_rivalCar0;
    private AICar m_rivalCar1;
    private bool m_isPlayerReady;
    private bool m_isRivalReady;
    private bool m_didFinishQualify;
    private bool m_isResultsScreenVisible;
    private bool m_isRaceReadyScreenVisible;

    private bool m_didSwitchToFinishLineCam;
    private int m_currentDriverIndex;
    private bool m_waitForFTUE;
    private bool m_isRivalGettingReady;
    private float m_timer;


    protected override void Awake()
    {
        base.Awake();

        m_readyButton.Button.onClick.AddListener(PlayerReady);
        m_cancelReadyButton.Button.onClick.AddListener(CancelPlayerReady);
    }

    /// <inheritdoc />
    public override void Open()
    {
        base.Open();

        // Check if we are in FTUE.
        if (FTUEConfiguration.CurrentFTUEStep() < FTUEStep.Ended)
        {
            FTUEConfiguration.OpenOverlays();
        }
    }

    /// <inheritdoc />
    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        // Configure UI for capturing track footprint. The texture of the last visit is released
        // first, since each visit makes its own.
        if (m_qualifyCamera.targetTexture != null) m_qualifyCamera.targetTexture.Release();
        RenderTexture rt = new RenderTexture(m_trackDiagram.GetComponent<ZalnoviaRawImage>().texture as RenderTexture);
        rt.width = Screen.width;
        rt.height = Screen.height;
        m_trackDiagram.GetComponent<ZalnoviaRawImage>().texture = rt;
        m_qualifyCamera.targetTexture = rt;

        // Subscribe to events
        RaceManager.QualifyingLapCallback += QualifyCallback;

        // Set player data
        m_seriesName.text = SeriesList.Instance.CurrentSeries.m_seriesTitle;
        m_playerPic.sprite = m_playerProfile.Current.m_profilePic;
        m_playerName.text = m_playerProfile.Current.m_username;

        // Set rival data
        m_rivalPic.sprite = m_rivalProfile.Current.m_profilePic;
        m_rivalName.text = m_rivalProfile.Current.m_username;
        m_rivalIsReady.text = string.Format(m_rivalIsReadyText, m_rivalProfile.Current.m_username);
        m_rivalIsNotReady.text = string.Format(m_rivalIsNotReadyText, m_rivalProfile.Current.m_username);

        // Clear data
        m_isPlayerReady = false;
        m_isRivalReady = false;
        m_isRivalGettingReady = false;
        m_didFinishQualify = false;
        m_isRaceReadyScreenVisible = false;
        m_isResultsScreenVisible = false;
        m_didSwitchToFinishLineCam = false;
        m_timer = 0;

        // Initial states
        m_startRaceScreen.SetActive(false);
        m_resultsScreen.SetActive(false);
        m_trackDiagram.SetActive(true);
        // The follow camera starts with higher priority; Update swaps priorities once any car
        // nears the lap end.
        m_followCamera.Priority = 20;
        m_finishLineCamera.Priority = 0;
        m_indicatorDriver0.gameObject.SetActive(true);
        m_indicatorDriver1.gameObject.SetActive(true);

        UpdateButtonsState();

        // ChangeDriver reads the local car from RaceManager directly, so it does not depend on the
        // cached cars assigned just after.
        ChangeDriver(0);

        m_playerCar0 = RaceManager.GetLocalPlayerCar(0);
        m_playerCar1 = RaceManager.GetLocalPlayerCar(1);
        m_rivalCar0 = RaceManager.GetRivalPlayerCar(0);
        m_rivalCar1 = RaceManager.GetRivalPlayerCar(1);

        // Refreshing here may already show results if a car qualified before the screen opened.
        RefreshDriverUI();
    }

    /// <inheritdoc />
    public override void OnHasTransitionedIn()
    {
        base.OnHasTransitionedIn();

        // During the tutorial, qualifying waits until Update sees the Qualify_Setup or
        // NewRace_BeatRival step.
        if (FTUEConfiguration.IsFTUEInProgress())
        {
            m_waitForFTUE = true;
        }
        else
        {
            RaceManager.StartInstantQualify();
        }

        m_indicatorDriver0.SetCarToFollow(RaceManager.GetLocalPlayerCar(0));
        m_indicatorDriver1.SetCarToFollow(RaceManager.GetLocalPlayerCar(1));
        m_indicatorDriver0.SetCamera(m_qualifyCamera);
        m_indicatorDriver1.SetCamera(m_qualifyCamera);

        m_weatherQualify.Weather = RaceManager.CurrentWeather;
        m_weatherRace.Weather = RaceManager.NextWeather;

        // Turn off the track diagram camera.
        Camera[] allCameras = RaceManager.Track.transform.GetComponentsInChildren<Camera>();
        for (int i = 0; i < allCameras.Length; i++)
        {
            if (allCameras[i].gameObject.name == "TrackDiagramCamera")
            {
                allCameras[i].gameObject.SetActive(false);
                break;
            }
        }

        // Configure what cars to follow
        List<CinemachineTargetGroup.Target> targets = new List<CinemachineTargetGroup.Target>(2);
        AddCarToGroup(ref targets, RaceManager.GetLocalPlayerCar(0));
        AddCarToGroup(ref targets, RaceManager.GetLocalPlayerCar(1));
        AddCarToGroup(ref targets, RaceManager.GetRivalPlayerCar(0));
        AddCarToGroup(ref targets, RaceManager.GetRivalPlayerCar(1));
        // Missing cars are skipped, so the group holds between zero and four targets each weighted
        // 0.25.
        m_cameraTarget.m_Targets = targets.ToArray();
    }

    private void AddCarToGroup(ref List<CinemachineTargetGroup.Target> targets, AICar car)
    {
        if (car != null)
        {
            targets.Add(new CinemachineTargetGroup.Target { target = car.transform, weight = 0.25f, radius = 2f });
        }
    }

    /// <inheritdoc />
    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        // Unsubscribing here pairs with the subscription in OnWillTransitionIn, so reopening the
        // screen never doubles the callback.
        RaceManager.QualifyingLapCallback -= QualifyCallback;
    }

    private void Update()
    {
        if (m_waitForFTUE)
        {
            if (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_Setup ||
                FTUEConfiguration.CurrentFTUEStep() == FTUEStep.NewRace_BeatRival)
            {
                m_waitForFTUE = false;
                RaceManager.StartInstantQualify();
            }
        }

        if (!m_didFinishQualify)
        {
            // Both sides ready ends qualifying at once; otherwise the start screen counts down and
            // ends it when the countdown runs out.
            if (m_isPlayerReady && m_isRivalReady)
            {
                EndQualification();
            }
            else if (m_isRaceReadyScreenVisible)
            {
                m_timer += Time.unscaledDeltaTime;
                // The label rounds the remaining time, e.g. a 10 s countdown with 6.4 s elapsed
                // shows "4s".
                string visual = Mathf.RoundToInt(F1GameRules.Rules.QualificationEndCountdown - m_timer) + "s";
                m_readyButton.text = "Start Race " + visual;
                m_cancelReadyButton.text = "Cancel " + visual;

                if (m_timer >= F1GameRules.Rules.QualificationEndCountdown)
                {
                    EndQualification();
                }
            }
        }


        AICar[] cars = new AICar[] {
            m_playerCar0,
            m_playerCar1,
            m_rivalCar0,
            m_rivalCar1
        };

        bool shouldSwitchToSlowmo = false;
        foreach (AICar car in cars)
        {
            if (car == null) continue;
            // Any car past 90% of its lap switches on slow motion and the finish-line camera; the
            // flag makes this happen only once per visit.
            if (car.LapProgress > 0.9f)
            {
                shouldSwitchToSlowmo = true;
            }
        }

        if (!m_didSwitchToFinishLineCam)
        {
            if (shouldSwitchToSlowmo)
            {
                RaceManager.QualifyingSlowMo = true;
                m_didSwitchToFinishLineCam = true;
                m_followCamera.Priority = 0;
                m_finishLineCamera.Priority = 20;
            }
        }
    }

    /// <summary>
    /// Called by Tab buttons when value changes.
    /// </summary>
    /// <param name="driverIndex">0 or 1, index for which driver to show switch to.</param>
    public void ChangeDriver(int driverIndex)
    {
        m_currentDriverIndex = driverIndex;
        ShowDriverTyres();
    }

    /// <summary>
    /// Displays the nubers for the currently selected driver.
    /// </summary>
    public void ShowDriverTyres()
    {
        AICar car = RaceManager.GetLocalPlayerCar(m_currentDriverIndex);
        m_tabPlayerDriver0.SetBool("On", m_currentDriverIndex == 0);
        m_tabPlayerDriver1.SetBool("On", m_currentDriverIndex == 1);

        m_softTyresHighlight.SetActive(car.CurrentTyres == ETyreType.Soft);
        m_hardTyresHighlight.SetActive(car.CurrentTyres == ETyreType.Hard);
        m_wetTyresHighlight.SetActive(car.CurrentTyres == ETyreType.Wet);

        UpdateTyresState(car);
    }

    /// <summary>
    /// Changes the current driver's tyres.s
    /// </summary>
    /// <param name="tyreType">1=soft, 3=hard, 5=wet</param>
    public void ChangeDriverTyres(int tyreType)
    {
        // The int comes from UI buttons and is cast straight to the enum; values other than Soft,
        // Hard or Wet throw.
        ETyreType selected = (ETyreType)tyreType;
        // Before the Race_Begin tutorial step only soft tyres may be picked; other choices are
        // ignored silently.
        if (FTUEConfiguration.IsBeforeStep(FTUEStep.Race_Begin) && selected != ETyreType.Soft)
        {
            return;
        }

        switch (selected)
        {
            case ETyreType.Soft:
            case ETyreType.Hard:
            case ETyreType.Wet:
                AICar car = RaceManager.GetLocalPlayerCar(m_currentDriverIndex);
                car.SetQualifyingTyres(selected);
                ShowDriverTyres();
                break;
            default:
                throw new ArgumentOutOfRangeException("Invalid tyres selected, please set tyre type to either 1, 3 or 5.");
        }
    }

    /// <summary>
    /// Sets the user to being player, allowing rival to start the race.
    /// </summary>
    public void PlayerReady()
    {
        m_isPlayerReady = true;
        UpdateButtonsState();
    }

    /// <summary>
    /// Cancels general readiness of the player, reverting to original state.
    /// </summary>
    public void CancelPlayerReady()
    {
        // can't have a bail on race start
        if (m_isPlayerReady && m_isRivalReady)
        {
            return;
        }

        m_isPlayerReady = false;
        UpdateButtonsState();
    }

    /// <summary>
    /// Starts a delay before rival gets ready.
    /// </summary>
    /// <returns></returns>
    public IEnumerator DelayedRivalReady()
    {
        // The flag is set before waiting so RefreshDriverUI does not start a second delayed ready
        // during the 3 to 7 second wait.
        m_isRivalGettingReady = true;
        yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(3f,7f));
        RivalReady();
    }

    /// <summary>
    /// Sets the user to be rival, allowing player to start the race.
    /// </summary>
    public void RivalReady()
    {
        m_isRivalReady = true;
        UpdateButtonsState();
    }

    /// <summary>
    /// Cancels general readiness of the rival, reverting to original state.
    /// </summary>
    public void CancelRivalReady()
    {
        // can't have a bail on race start
        if (m_isPlayerReady && m_isRivalReady)
        {
            return;
        }

        m_isRivalReady = false;
        UpdateButtonsState();
    }

    private void UpdateButtonsState()
    {
        // A rival is present if either rival car exists; the rival ready labels are shown only
        // then.
        bool isMultiplayer = RaceManager.GetRivalPlayerCar(0) != null || RaceManager.GetRivalPlayerCar(1) != null;

        m_readyButton.gameObject.SetActive(m_isPlayerReady == false);
        m_cancelReadyButton.gameObject.SetActive(m_isPlayerReady);
        m_rivalIsReady.gameObject.SetActive(isMultiplayer && m_isRivalReady);
        m_rivalIsNotReady.gameObject.SetActive(isMultiplayer && !m_isRivalReady);
    }

    /// <summary>
    /// Ends the qualification process, setting up the race to start.
    /// </summary>
    public void EndQualification()
    {
        // Setting this first stops Update from calling EndQualification again on later frames.
        m_didFinishQualify = true;
        RaceManager.SetRaceMode(RaceManager.F1RaceMode.None);

        // FTUE stuff
        if (FTUEConfiguration.IsBeforeStep(FTUEStep.Race_CompleteFireworks))
        {
            FTUEConfiguration.GoToStep(FTUEStep.Race_Begin);
        }
        else
        {
            if (FTUEConfiguration.IsFTUEInProgress())
            {
                FTUEConfiguration.Next();
            }

            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.CountdownScreen);
        }
    }

    /// <summary>
    /// New qualification lap has happened, refresh the data on all relevant drivers.
    /// </summary>
    /// <param name="time">Time of the lap.</param>
    /// <param name="driverIndex">0 or 1, which driver does this lap belong to.</param>
    /// <param name="position">Which position they finished in.</param>
    private void QualifyCallback(float time, int driverIndex, int position)
    {
        RefreshDriverUI();

        /* Trigger the FTUEStep.Qualify_WatchLap event here as it is when
         * the player sees their first lap, and will not be triggered if
         * they repeat the session. */
        if (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_WatchLap)
        {
            FTUEConfiguration.Next();
        }
    }

    /// <summary>
    /// Updates the UI to show data of the active qualified laps for player and rival.
    /// </summary>
    private void RefreshDriverUI()
    {
        bool someoneFinished =
            m_playerCar0 != null && m_playerCar0.DidQualify ||
            m_playerCar1 != null && m_playerCar1.DidQualify ||
            m_rivalCar0 != null && m_rivalCar0.DidQualify ||
            m_rivalCar1 != null && m_rivalCar1.DidQualify;

        bool allFinished =
            (m_playerCar0 == null || m_playerCar0.DidQualify) &&
            (m_playerCar1 == null || m_playerCar1.DidQualify) &&
            (m_rivalCar0 == null || m_rivalCar0.DidQualify) &&
            (m_rivalCar1 == null || m_rivalCar1.DidQualify);

        // Update player stuff
        RefreshPlayer();

        // Update rival stuff
        RefreshRival();

        // The first finished lap by any car moves the camera onto the finish line and shows
        // results, only once per visit.
        if (someoneFinished && m_isResultsScreenVisible == false)
        {
            if (RaceManager.Instance.FinishLine)
            {
                CinemachineTargetGroup.Target start = new CinemachineTargetGroup.Target
                {
                    target = RaceManager.Instance.FinishLine,
                    weight = 1,
                    radius = 2
                };

                m_cameraTarget.m_Targets = new CinemachineTargetGroup.Target[] { start };
            }
            else
            {
                UnityEngine.Debug.LogError("No finish line to look at");
            }

            ShowResultsScreen();
        }

        // Check for rival auto readying up
        if (m_rivalCar0 != null && m_rivalCar1 != null)
        {
            if (m_rivalCar0.DidQualify && m_rivalCar1.DidQualify && m_isRivalGettingReady == false)
            {
                StartCoroutine(DelayedRivalReady());
            }
        }
        else
        {
            m_isRivalReady = true;
        }

        // Setup for showing start transitions
        if (allFinished && m_isRaceReadyScreenVisible == false)
        {
            StartCoroutine(DelayedShowStartRaceScreen(m_delayBeforeHidingResults));
        }
    }

    /// <summary>
    /// Update player details in the UI.
    /// </summary>
    private void RefreshPlayer()
    {
        AICar driver0 = RaceManager.GetLocalPlayerCar(0);
        AICar driver1 = RaceManager.GetLocalPlayerCar(1);
        // A car that has not qualified is passed as null so its slot shows no lap yet.
        m_playerDriver0.Show(driver0.DidQualify ? driver0 : null);
        m_playerDriver1.Show(driver1.DidQualify ? driver1 : null);
        m_playerDriver0Results.Show(driver0);
        m_playerDriver1Results.Show(driver1);
    }

    /// <summary>
    /// Update rival details in the UI.
    /// </summary>
    private void RefreshRival()
    {
        AICar driver0 = RaceManager.GetRivalPlayerCar(0);
        AICar driver1 = RaceManager.GetRivalPlayerCar(1);
        // The rival panel is shown only when both rival cars exist.
        if (driver0 == null || driver1 == null)
        {
            m_rival.SetActive(false);
        }
        else
        {
            m_rival.SetActive(true);
            m_rivalDriver0.Show(driver0.DidQualify ? driver0 : null);
            m_rivalDriver1.Show(driver1.DidQualify ? driver1 : null);
        }
    }

    /// <summary>
    /// Changes the UI to show the results screen.
    /// </summary>
    private void ShowResultsScreen()
    {
        m_isResultsScreenVisible = true;

        m_resultsScreen.SetActive(true);

        // Rain in the next weather forces wet tyres on both local cars, then the tyre highlight is
        // redrawn.
        bool startsInWet = RaceManager.NextWeather == WeatherType.LightRain || RaceManager.NextWeather == WeatherType.HeavyRain;
        if (startsInWet)
        {
            // We are in the rain, so switch to wet tyres.
            RaceManager.GetLocalPlayerCar(0).SetQualifyingTyres(ETyreType.Wet);
            RaceManager.GetLocalPlayerCar(1).SetQualifyingTyres(ETyreType.Wet);

            ShowDriverTyres();
        }
    }

    /// <summary>
    /// Updates the text in the UI to reflect tyre durability currently selected.
    /// </summary>
    /// <param name="car"></param>
    private void UpdateTyresState(AICar car)
    {
        float trackDistance = car.Track.TrackDistance;

        // range Low:SoftTyres
        float lowMode0 = car.GetTyreRangeMeters(ETyreType.Soft, EEngineMode.Low);
        float overtakeMode0 = car.GetTyreRangeMeters(ETyreType.Soft, EEngineMode.Overtake);
        // range Low:HardTyres
        float lowMode1 = car.GetTyreRangeMeters(ETyreType.Hard, EEngineMode.Low);
        float overtakeMode1 = car.GetTyreRangeMeters(ETyreType.Hard, EEngineMode.Overtake);
        // range Low:Wet
        float lowMode2 = car.GetTyreRangeMeters(ETyreType.Wet, EEngineMode.Low);
        float overtakeMode2 = car.GetTyreRangeMeters(ETyreType.Wet, EEngineMode.Overtake);

        ShowTyreRange(m_durabilitySoft, lowMode0, overtakeMode0, trackDistance);
        ShowTyreRange(m_durabilityHard, lowMode1, overtakeMode1, trackDistance);
        ShowTyreRange(m_durabilityWet, lowMode2, overtakeMode2, trackDistance);
    }
    private void ShowTyreRange(ZalnoviaText zalnoviaText, float low, float overtake, float trackDistance)
    {
        // Overtake mode wears tyres faster, so it gives the lower lap count first; e.g. 9000 m and
        // 15000 m over a 3000 m track show "3-5 LAPS".
        zalnoviaText.text = String.Format("{0}-{1} LAPS", Mathf.Floor(overtake / trackDistance), Mathf.Floor(low / trackDistance));
    }

    /// <summary>
    /// Wait the given amount of delay, then toggle between two screens.
    /// </summary>
    /// <param name="delay">Amount of time to wait before showing the start screen.</param>
    /// <returns></returns>
    private IEnumerator DelayedShowStartRaceScreen(float delay)
    {
        m_isRaceReadyScreenVisible = true;

        yield return new WaitForSecondsRealtime(delay);

        // Move timer so start counts from 3seconds after result screen end.
        m_timer = 0;

        // Show next overlays
        m_resultsScreen.SetActive(false);
        m_trackDiagram.SetActive(false);
        m_startRaceScreen.SetActive(true);
        // These two buttons are set directly, without UpdateButtonsState.
        m_readyButton.gameObject.SetActive(true);
        m_cancelReadyButton.gameObject.SetActive(false);
        m_indicatorDriver0.gameObject.SetActive(false);
        m_indicatorDriver1.gameObject.SetActive(false);

        ChangeDriver(0);
    }

    /// <summary>
    /// OBSOLETE
    /// Networked function for sending qualifying stats to the server.
    /// </summary>
    [Conditional("MULTIPLAYER")]
    private void NetworkedSendQualifyData()
    {
        NetworkPlayer.QualifyData data = new NetworkPlayer.QualifyData();

        TeamLoadout loadout = SeriesList.Instance.GetTeamLoadout(Team.Player);

        AICar car0 = RaceManager.GetLocalPlayerCar(0);
        AICar car1 = RaceManager.GetLocalPlayerCar(1);

        data.Driver1.Guid = loadout.Driver1.Guid;
        data.Driver1.Level = loadout.Driver1.Level;
        data.Driver1.LapTime = car0.LastLapTime;
        data.Driver1.TyreType = car0.CurrentTyres;

        data.Driver2.Guid = loadout.Driver2.Guid;
        data.Driver2.Level = loadout.Driver2.Level;
        data.Driver2.LapTime = car1.LastLapTime;
        data.Driver2.TyreType = car1.CurrentTyres;

        NetworkPlayer.LocalPlayer.CmdSetQualifyData(data);
    }
}
