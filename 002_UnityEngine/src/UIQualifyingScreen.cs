/*
 * Qualifying screen for the two local player cars. It redraws both driver cards on entry and
 * whenever RaceManager reports a qualifying lap. Every frame it decides whether each send-out
 * button and the ready button are usable. Ending qualifying fits wet tyres if rain is forecast,
 * clears the race mode and moves to the countdown screen. Tutorial steps gate driver taps, the
 * standings panel and which overlays open. The lap callback is added on transition in and removed
 * on both transition out and destroy.
 */
using UnityEngine;

public class UIQualifyingScreen : ZalnoviaScreenBase
{
    [HeaderAttribute("Qualifying Screen")]
    [SerializeField]
    private Material m_materialDiagram;

    [HeaderAttribute("Drivers")]
    [SerializeField]
    private UIQualifyingDriver m_playerDriver0;

    [SerializeField]
    private UIQualifyingDriver m_playerDriver1;

    [SerializeField]
    private ZalnoviaButton m_sendOutButton0;

    [SerializeField]
    private ZalnoviaButton m_sendOutButton1;

    [HeaderAttribute("Standings")]
    [SerializeField]
    private ZalnoviaButton m_openStandingsButton;

    [SerializeField]
    private GameObject m_standings;

    [HeaderAttribute("Ready Buttons")]
    [SerializeField]
    private GameObject m_notReadyButton;

    [SerializeField]
    private GameObject m_readyButton;

    /// <summary>
    /// At the Qualify_NowOtherDriver step, tapping a driver who already has a lap time does
    /// nothing, so the player has to send out the other one.
    /// </summary>
    public void OpenSendOutPanel(int driver)
    {
        if (FTUEConfiguration.IsFTUEInProgress())
        {
            if (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_NowOtherDriver)
            {
                var playerCar = RaceManager.GetLocalPlayerCar(driver);
                if (playerCar.LastLapTime > 0)
                {
                    return;
                }
            }

            // At the tutorial's driver-choice steps (up to the second driver's turn), a tap only
            // switches driver and advances; the next step opens the send-out screen.
            if (FTUEConfiguration.CurrentFTUEStep() <= FTUEStep.Qualify_NowOtherDriver)
            {
                EventRouter.Global.RouteEvent(MultiplayerEventCode.SwitchDriver, driver);
                FTUEConfiguration.Next();
                return;
            }
        }

        EventRouter.Global.RouteEvent(MultiplayerEventCode.SwitchDriver, driver);
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.SendDriverOutScreen);
    }

    /// <summary>
    /// Player-facing toggle, ignored before the Qualify_NowOtherDriver step. Internal resets call
    /// ActualToggleStandings to bypass that gate.
    /// </summary>
    public void ToggleStandings(bool visible)
    {
        if (FTUEConfiguration.IsBeforeStep(FTUEStep.Qualify_NowOtherDriver))
        {
            return;
        }

        ActualToggleStandings(visible);
    }

    private void ActualToggleStandings(bool visible)
    {
        // The open button and the standings panel are always in opposite states.
        m_openStandingsButton.gameObject.SetActive(!visible);
        m_standings.SetActive(visible);
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        // Removing a delegate that was never added is a no-op in C#, so the matching removals in
        // both OnWillTransitionOut and OnDestroy are harmless.
        RaceManager.QualifyingLapCallback += qualifyCallback;
        ActualToggleStandings(false);
        refreshDriverUI();

        // Assigning sharedMaterial puts the asset itself on the renderer rather than creating a
        // per-renderer material copy.
        var trackDiagram = RaceManager.Instance.TrackDiagramMeshFilter;
        if (trackDiagram != null)
        {
            var mr = trackDiagram.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                mr.sharedMaterial = m_materialDiagram;
            }
        }
    }

    public override void Open()
    {
        base.Open();

        // Before the second driver's tutorial step the tutorial overlays open. From that step on,
        // the real qualifying overlay opens instead and is closed again on transition out.
        if (FTUEConfiguration.CurrentFTUEStep() < FTUEStep.Qualify_NowOtherDriver)
        {
            FTUEConfiguration.OpenOverlays();
            ToggleStandings(false);
        }
        else
        {
            OpenOverlay(OverlayNames.RealQualifyingOverlay, false);
        }
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        RaceManager.QualifyingLapCallback -= qualifyCallback;
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.CloseOverlay, OverlayNames.RealQualifyingOverlay);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RaceManager.QualifyingLapCallback -= qualifyCallback;
    }

    public void EndQualification()
    {
        // With light or heavy rain forecast, both player cars are set to qualify on wets. Any
        // other weather leaves their tyres as they are.
        if (RaceManager.NextWeather == WeatherType.LightRain || RaceManager.NextWeather == WeatherType.HeavyRain)
        {
            RaceManager.GetLocalPlayerCar(0).SetQualifyingTyres(ETyreType.Wet);
            RaceManager.GetLocalPlayerCar(1).SetQualifyingTyres(ETyreType.Wet);
        }

        RaceManager.SetRaceMode(RaceManager.F1RaceMode.None);

        // The tutorial step is advanced and logged before the screen change.
        if (FTUEConfiguration.IsFTUEInProgress())
        {
            FTUEConfiguration.IncrementFTUE();
            FTUEConfiguration.LogAnalyticsStep();
        }
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.CountdownScreen);
    }

    /// <summary>
    /// Runs each frame. A send-out button is usable while its car is not on a qualifying lap and
    /// laps remain; in the practice-race tutorial it is disabled once that car has a time. The
    /// ready button appears when both cars have times or no laps remain. For example, with
    /// RemainingQualifyLaps at 0 it shows even if neither car finished.
    /// </summary>
    protected void Update()
    {
        var playerCara = RaceManager.GetLocalPlayerCar(0);
        var playerCarb = RaceManager.GetLocalPlayerCar(1);

        // A LastLapTime above zero counts as having set a time. A missing car never counts as
        // finished.
        bool hasFinishedA = playerCara != null && playerCara.LastLapTime > 0;
        bool hasFinishedB = playerCarb != null && playerCarb.LastLapTime > 0;

        var isFTUEInMiddleOfPracticeRace = FTUEConfiguration.IsFTUEInPracticeRace();

        if (playerCara != null)
        {
            if (isFTUEInMiddleOfPracticeRace && hasFinishedA)
            {
                m_sendOutButton0.interactable = false;
            }
            else
            {
                m_sendOutButton0.interactable = !playerCara.IsOnQualifyingLap && RaceManager.RemainingQualifyLaps > 0;
            }
        }

        if (playerCarb != null)
        {
            if (isFTUEInMiddleOfPracticeRace && hasFinishedB)
            {
                m_sendOutButton1.interactable = false;
            }
            else
            {
                m_sendOutButton1.interactable = !playerCarb.IsOnQualifyingLap && RaceManager.RemainingQualifyLaps > 0;
            }
        }

        bool hasBothFinished = (hasFinishedA && hasFinishedB) || RaceManager.RemainingQualifyLaps == 0;
        m_readyButton.SetActive(hasBothFinished);
        m_notReadyButton.SetActive(!hasBothFinished);
    }

    public void Ready()
    {
        var playerCara = RaceManager.GetLocalPlayerCar(0);
        var playerCarb = RaceManager.GetLocalPlayerCar(1);

        // Repeats the Update check because the button could be pressed before Update refreshes it.
        bool hasBothFinished = (playerCara != null && playerCara.LastLapTime > 0 && playerCarb != null && playerCarb.LastLapTime > 0) || RaceManager.RemainingQualifyLaps == 0;

        if (hasBothFinished)
        {
            EndQualification();
        }
    }

    /// <summary>
    /// The time, driver and position arguments are not read; any reported lap redraws both cards.
    /// </summary>
    private void qualifyCallback(float time, int driverIndex, int position)
    {
        refreshDriverUI();

        bool isWaitingForQ1Lap = (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_WatchLap);
        if (isWaitingForQ1Lap == true)
        {
            // Next comes first: ToggleStandings ignores calls before Qualify_NowOtherDriver.
            FTUEConfiguration.Next();
            ToggleStandings(true);
        }
    }

    /// <summary>
    /// UIQualifyingDriver.Show hides a card whose car is null.
    /// </summary>
    private void refreshDriverUI()
    {
        var playerCara = RaceManager.GetLocalPlayerCar(0);
        var playerCarb = RaceManager.GetLocalPlayerCar(1);

        m_playerDriver0.Show(playerCara);
        m_playerDriver1.Show(playerCarb);
    }
}
