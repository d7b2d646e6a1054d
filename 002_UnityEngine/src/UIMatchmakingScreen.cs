/*
 * Runs a timed matchmaking sequence before a race. On transition in it fills the player's profile,
 * series title, image and wager counters, hides the found-opponent objects and picks a random fake
 * rival. Once the transition finishes, a coroutine waits, scrolls the opponent list, reveals the
 * rival, charges the entry wager, animates the wager counters into the total, then either advances
 * the first-time tutorial or goes to the track loading screen. Leaving the screen stops that
 * coroutine.
 */
using System;
using System.Collections;
using RestKit;
using TMPro;
using UnityEngine;

public class UIMatchmakingScreen : ZalnoviaScreenBase
{
    [SerializeField] [Header("Matchmaking Screen")]
    private PlayerProfile m_player;
    [SerializeField]
    private PlayerProfile m_rival;
    [SerializeField]
    private AnimatedNumber m_totalWager;

    [Header("Series Info")]
    [SerializeField] private ZalnoviaTextPro m_seriesTitle;
    [SerializeField] private ZalnoviaImage m_seriesImage;

    [Header("Player")]
    [SerializeField] private ZalnoviaTextPro m_playerName;
    [SerializeField] private ZalnoviaText m_playerFlags;
    [SerializeField] private ZalnoviaImage m_playerImage;
    [SerializeField] private AnimatedNumber m_playerWager;

    [Header("Rival")] 
    [SerializeField] private ZalnoviaTextPro m_opponentName;
    [SerializeField] private ZalnoviaText m_opponentFlags;
    [SerializeField] private AnimatedNumber m_opponentWager;

    [SerializeField] private ZalnoviaScrollRect m_opponentScrollRect;
    [SerializeField] private GameObject[] m_showOnFoundOpponent;
    [SerializeField] private GameObject[] m_hideOnFoundOpponent;
    
    [Header("Debug")]
    [SerializeField] private ZalnoviaButton m_skipButton;

    /// <summary>
    /// Set in setupText and used again by OnFoundOpponent for the charge, so setupText must run
    /// first.
    /// </summary>
    private int wager;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        // The skip button is only shown when running in the editor.
        m_skipButton.gameObject.SetActive(Application.isEditor);

        m_opponentScrollRect.Snap(0f);

        setupText();
        m_seriesTitle.text = SeriesList.Instance.CurrentSeries.m_seriesTitle.ToUpper();
        m_seriesImage.sprite = SeriesList.Instance.CurrentSeries.m_seriesImage;

        toggleFoundOpponent(false);
        setupFakeRival();
    }

    private void Update()
    {
    }

    private void setupText()
    {
        wager = SeriesList.Instance.CurrentSeries.m_wager;

        m_playerName.text = m_player.Current.m_username;
        m_playerFlags.text = m_player.Current.m_flagCount.ToString();
        m_playerImage.sprite = m_player.Current.m_profilePic;

        m_opponentName.text = "Finding opponent...";

        // Player and opponent counters run from the wager down to 0 while the total runs from 0 up
        // to twice the wager: a wager of 100 gives 100→0, 100→0 and 0→200, all driven by one
        // shared lerp.
        m_playerWager.m_startValue = wager;
        m_playerWager.m_endValue = 0;
        m_opponentWager.m_startValue = wager;
        m_opponentWager.m_endValue = 0;
        m_totalWager.m_startValue = 0;
        m_totalWager.m_endValue = wager * 2;
    }

    void setupFakeRival()
    {
        m_rival.PickRandomFakeUser();
        // UnityEngine.Random.Range with ints excludes the upper bound, so the rival's flags are
        // the save's series-1 flags plus -5 to 4, floored at 0.
        m_rival.Current.m_flagCount = Math.Max(0, ZalnoviaSaveManager<Save>.Current.m_series1Flags + UnityEngine.Random.Range(-5, 5));
    }

    public override void OnHasTransitionedIn()
    {
        base.OnHasTransitionedIn();
        // Started only after the transition so the waits count from when the screen is fully
        // shown.
        StartCoroutine(PlayOpponentFoundAnimation());
    }

    public override void OnHasTransitionedOut()
    {
        base.OnHasTransitionedOut();
        // Leaving early stops the sequence, so the wager is charged only if OnFoundOpponent was
        // already reached.
        StopAllCoroutines();
    }

    private IEnumerator PlayOpponentFoundAnimation()
    {
        // Every wait uses real time and unscaled delta, so the sequence runs even while
        // Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(2f);
        m_opponentScrollRect.AutoScroll(10f);

        yield return new WaitForSecondsRealtime(4f);
        OnFoundOpponent();

        yield return new WaitForSecondsRealtime(0.8f);
        
        float lerp = 0f;
        
        // lerp grows by half the unscaled frame time, so the counters take about two seconds; the
        // final step can pass 1.
        while (lerp < 1f)
        {
            yield return new WaitForEndOfFrame();
            lerp += Time.unscaledDeltaTime * 0.5f;
            m_playerWager.LerpValue = lerp;
            m_opponentWager.LerpValue = lerp;
            m_totalWager.LerpValue = lerp;
        }

        yield return new WaitForSecondsRealtime(2f);

        if (FTUEConfiguration.IsFTUEInProgress())
        {
            FTUEConfiguration.Next();
        }
        else
        {
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.TrackLoadingScreen);
        }
    }
    private void OnFoundOpponent()
    {
        // The entry fee is taken at the moment the rival is revealed, as a negative soft-currency
        // change tagged "RaceEntry".
        ZalnoviaSaveManager<Save>.Current.ChangeSoftCurrency(-wager, "RaceEntry");

        m_opponentName.text = m_rival.Current.m_username;
        m_opponentFlags.text = m_rival.Current.m_flagCount.ToString();

        toggleFoundOpponent(true);
    }

    private void toggleFoundOpponent(bool didFind)
    {
        foreach (var show in m_showOnFoundOpponent)
            show.SetActive(didFind);

        foreach (var hide in m_hideOnFoundOpponent)
            hide.SetActive(!didFind);
    }
}
