/*
 * Tyre picker for a pit stop on one of the local player's cars, chosen by m_driverIndex. Show
 * animates the panel in and fills it with the car's tyre ranges, its pending pit choice and a
 * cancel control. Select turns a button index into a tyre type, writes it into RaceManager's pit
 * state, routes TyresOrPitUpdated and hides the panel. During the Race_SwapTyres tutorial step the
 * panel cannot be dismissed and only index 1 is accepted, after which the tutorial advances.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPitControls : MonoBehaviour
{
    /// <summary>
    /// Which local player car this panel controls, passed to RaceManager.GetLocalPlayerCar.
    /// </summary>
    [SerializeField]
    private int m_driverIndex;

    [SerializeField]
    private ZalnoviaText m_durabilitySoft;

    [SerializeField]
    private ZalnoviaText m_durabilityHard;

    [SerializeField]
    private ZalnoviaText m_durabilityWet;

    [SerializeField]
    private GameObject m_softHighlight;

    [SerializeField]
    private GameObject m_hardHighlight;

    [SerializeField]
    private GameObject m_wetHighlight;

    [SerializeField]
    private GameObject m_cancelParent;

    [SerializeField]
    private UIAnimatorToggle m_animatorToggle;

    public bool IsVisible
    {
        get { return m_animatorToggle.IsVisible; }
    }

    public void Dismiss()
    {
        // During the tyre-swap tutorial step the player must pick a tyre, so dismissing is
        // ignored.
        if (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Race_SwapTyres)
        {
            return;
        }
        else
        {
            Hide();
        }
    }

    public void Select(int tyreIndex)
    {
        if (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Race_SwapTyres && tyreIndex != 1)
        {
            // non-middle (soft) tyres do not count during FTUE
            return;
        }

        // Button indices are cast straight to ETyreType, so they must follow the enum's order. An
        // index that casts to None passes false as SetPitState's first argument.
        ETyreType newTyre = (ETyreType)((byte)tyreIndex);

        // The car's current aerodynamics and gearing are passed through unchanged, so only the
        // tyre choice differs.
        AICar playerCar = RaceManager.GetLocalPlayerCar(m_driverIndex);
        // The update event is sent once the pit state is set, so listeners read the new state.
        RaceManager.SetPitState(newTyre != ETyreType.None, m_driverIndex, newTyre, playerCar.CurrentAerodynamics, playerCar.CurrentGearing);
        EventRouter.Global.RouteEvent(MultiplayerEventCode.TyresOrPitUpdated);

        Hide();

        // The tutorial advances only after a valid pick has been stored and the panel hidden.
        if (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Race_SwapTyres)
        {
            FTUEConfiguration.Next();
        }
    }

    public void Hide()
    {
        m_animatorToggle.Hide();
    }

    public void Show()
    {
        AICar playerCar = RaceManager.GetLocalPlayerCar(m_driverIndex);

        m_animatorToggle.Show();

        UpdateTyresState(playerCar);

        // The cancel control appears only when the car already has a pit stop requested.
        m_cancelParent.SetActive(playerCar.DoPitStop);

        // At most one highlight is lit, the pending tyre; with None pending, none is.
        m_softHighlight.SetActive(playerCar.NextPitTyres == ETyreType.Soft);
        m_hardHighlight.SetActive(playerCar.NextPitTyres == ETyreType.Hard);
        m_wetHighlight.SetActive(playerCar.NextPitTyres == ETyreType.Wet);
    }

    public void Toggle()
    {
        if (IsVisible)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// Each tyre's range is read under two engine modes. The Overtake range gives the low end of
    /// the shown lap span and the Neutral range gives the high end.
    /// </summary>
    private void UpdateTyresState(AICar car)
    {
        float currentRangeMeters = car.Track.TrackDistance;
        float SoftRangeMeters = car.GetTyreRangeMeters(ETyreType.Soft, EEngineMode.Neutral);
        float SoftOvertakeRangeMeters = car.GetTyreRangeMeters(ETyreType.Soft, EEngineMode.Overtake);
        float HardRangeMeters = car.GetTyreRangeMeters(ETyreType.Hard, EEngineMode.Neutral);
        float HardOvertakeRangeMeters = car.GetTyreRangeMeters(ETyreType.Hard, EEngineMode.Overtake);
        float WetRangeMeters = car.GetTyreRangeMeters(ETyreType.Wet, EEngineMode.Neutral);
        float WetOvertakeRangeMeters = car.GetTyreRangeMeters(ETyreType.Wet, EEngineMode.Overtake);

        ShowTyreRange(m_durabilitySoft, SoftRangeMeters, SoftOvertakeRangeMeters, currentRangeMeters);
        ShowTyreRange(m_durabilityHard, HardRangeMeters, HardOvertakeRangeMeters, currentRangeMeters);
        ShowTyreRange(m_durabilityWet, WetRangeMeters, WetOvertakeRangeMeters, currentRangeMeters);
    }

    /// <summary>
    /// Both bounds are floored to whole laps. For example, a 5000 m track with an overtake range of
    /// 12000 m and a neutral range of 21000 m shows "2-4 LAPS".
    /// </summary>
    private void ShowTyreRange(ZalnoviaText zalnoviaText, float low, float overtake, float trackDistance)
    {
        zalnoviaText.text = string.Format("{0}-{1} LAPS",
            Mathf.Floor(overtake / trackDistance).ToString(),
            Mathf.Floor(low / trackDistance).ToString());
    }
}
