/*
 * Home screen that creates crate slots and shows the free crate timer, race crate progress and the
 * promotion button. It opens a crate or shows a popup explaining why it can't. The first refresh
 * happens on transition in. After the transition completes, it clears the race mode, forfeits any
 * race and starts a coroutine that refreshes every real-time second. All coroutines stop on
 * transition out. The promotion's reset time and index live in the save and are reset once the
 * time passes. The race button either advances the tutorial or opens the game mode screen.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIHomeScreen : ZalnoviaScreenBase
{
    [SerializeField]
    [Header("Homescreen")]
    private CrateInventory m_crateInventory;
    [SerializeField]
    private Transform m_cratesParent;
    [SerializeField]
    private GameObject m_cratePrefab;

    [SerializeField]
    [Header("Race Crate")]
    private ZalnoviaSlider m_raceCrateProgress;
    [SerializeField]
    private ZalnoviaTextPro m_raceCrateProgressLabel;
    [SerializeField]
    private Animator m_raceCrateAnimator;

    [SerializeField]
    [Header("Free Crate")]
    private CountdownTimer m_freeCrateTimer;
    [SerializeField]
    private Animator m_freeCrateAnimator;

    [SerializeField]
    [Header("WTE")]
    private GameObject m_wtePopupButton;

    [SerializeField]
    [Header("Popups")]
    private UIPopupSettings m_noRaceCratePopup;
    [SerializeField]
    private UIPopupSettings m_noFreeCratePopup;

    [SerializeField]
    [Header("Temporary Info")]
    private ZalnoviaText m_versionText;

    protected override void Awake()
    {
        base.Awake();

        // Makes three slots with m_slotIndex 1, 2 and 3. Names are offset by one: i = 1 gives
        // "CrateSlot2".
        for (int i = 1; i <= 3; i++)
        {
            GameObject crate = Instantiate(m_cratePrefab, m_cratesParent);
            UICrateSlot crateSlot = crate.GetComponent<UICrateSlot>();

            crate.name = "CrateSlot" + (i + 1);
            crateSlot.m_slotIndex = i;
            crateSlot.Refresh();
        }
    }

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);

        bool showVersionText = false;
        m_versionText.gameObject.SetActive(showVersionText);

        if (showVersionText)
        {
            m_versionText.text = "v" + ZalnoviaCore.GetBundleVersion();
        }
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        refreshSpecialCrates();
        refreshWTEPromotion();
    }

    void refreshSpecialCrates()
    {
        m_freeCrateTimer.TargetDate = m_crateInventory.NextFreeCrateDate;
        m_freeCrateAnimator.SetBool("On", m_crateInventory.FreeCrateAvailable);

        // Progress uses a fixed scale of 50. With progress 12, the bar is about a quarter full and
        // the label reads "12 | 50".
        m_raceCrateProgress.maxValue = 50;
        m_raceCrateProgress.value = m_crateInventory.RaceCrateProgress;
        m_raceCrateProgressLabel.text = string.Format("{0} | {1}", m_crateInventory.RaceCrateProgress, 50);

        m_raceCrateAnimator.SetBool("On", m_crateInventory.RaceCrateAvailable);
    }

    void refreshWTEPromotion()
    {
        var asset = F1GameRules.Instance.WTEPromotion;

        if(asset == null)
        {
            m_wtePopupButton.SetActive(false);
            return;
        }

        var nextResetTime = ZalnoviaSaveManager<Save>.Current.m_nextWTEResetTime;

        // When the reset time is reached, a new window of asset.ResetTime seconds starts now and
        // the index returns to 0, saved at once. With ResetTime 86400, the next reset is a day
        // later.
        if(nextResetTime <= DateTime.Now)
        {
            nextResetTime = DateTime.Now + TimeSpan.FromSeconds(asset.ResetTime);
            ZalnoviaSaveManager<Save>.Current.m_nextWTEResetTime = nextResetTime;
            ZalnoviaSaveManager<Save>.Current.m_wteIndex = 0;
            SaveManager.Save();
        }

        var wteIndex = ZalnoviaSaveManager<Save>.Current.m_wteIndex;

        // The button shows while the index is below the number of ads. With three ads, index 3
        // hides it.
        if(wteIndex < asset.Ads.Length)
        {
            m_wtePopupButton.SetActive(true);

            // Ad id -2 is cached ahead of time if it isn't cached already.
            if(!ZalnoviaSingleton<ZalnoviaAds>.Get.IsAdCached(-2))
            {
                ZalnoviaSingleton<ZalnoviaAds>.Get.CacheAd(-2);
            }
        }
        else
        {
            m_wtePopupButton.SetActive(false);
        }
    }

    public void OpenWTEPopup()
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, PopupNames.WTEPopup, true);
    }

    public override void OnHasTransitionedIn()
    {
        base.OnHasTransitionedIn();

        // Reaching the home screen leaves no race mode set and forfeits any race in progress.
        RaceManager.SetRaceMode(RaceManager.F1RaceMode.None);
        RaceManager.ForfeitRace();

        StartCoroutine(EverySecond());
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();

        // This stops EverySecond and any other coroutine on this component.
        StopAllCoroutines();
    }

    IEnumerator EverySecond()
    {
        while(true)
        {
            refreshSpecialCrates();
            refreshWTEPromotion();

            // Real-time waiting keeps the refresh going even when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(1.0f);
        }
    }

    public void OpenFreeCrate()
    {
        if (m_crateInventory.FreeCrateAvailable)
        {
            // The free crate opens with payload -1, the race crate with -2.
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.OpenCrateScreen, -1);
        }
        else
        {
            // The popup shows the hours and minutes left on the free-crate timer.
            var ts = System.TimeSpan.FromSeconds(m_crateInventory.SecsTilNextFreeCrate());

            // Example: 5400 seconds left gives TotalHours 1.5, cast to 1, and Minutes 30.
            string payload = m_noFreeCratePopup.FormatContent((int)ts.TotalHours, ts.Minutes);
            UIYesNoPopup.ShowConfirmWithImage(m_noFreeCratePopup.Title, payload, m_noFreeCratePopup.Image);
        }
    }

    public void OpenRaceCrate()
    {
        if(m_crateInventory.RaceCrateAvailable)
        {
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.OpenCrateScreen, -2);
        }
        else
        {
            UIYesNoPopup.Show(m_noRaceCratePopup);
        }
    }

    public void ClickRaceButton()
    {
        // At tutorial step NewRace_RaceBtn, the tap only advances the tutorial instead of
        // navigating.
        if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.NewRace_RaceBtn)
        {
            FTUEConfiguration.Next();
        }
        else
        {
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.GameModeScreen);
        }
    }
}
