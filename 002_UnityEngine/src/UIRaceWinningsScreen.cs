/*
 * Shows the outcome of the finished race: names, series branding, points, flag changes, gold and
 * any crate won, animated through AnimatedNumber widgets and an Animator. OnWillTransitionIn
 * compares RaceManager.Track with the last track paid and only then calls setWinnings. setWinnings
 * reads the result, computes and clamps the deltas, fills the widgets and applies the player's
 * gold and flags to the leaderboard. The Started bool is set after the transition in and cleared
 * after the transition out. Skip jumps the animator to the finished state for the stored result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Post-race results screen. Winnings are computed and applied once per race; entering the screen
/// again for the same race keeps what it showed.
/// </summary>
public class UIRaceWinningsScreen : ZalnoviaScreenBase
{
    [Header("Race Winning Screen")]
    [SerializeField]
    private PlayerProfile m_rival = null;
    
    [SerializeField]
    private Leaderboard m_leaderboard = null;

    [SerializeField]
    private CrateInventory m_crateInventory = null;

    [SerializeField]
    private GameObject m_skipHitZone = null;

    [SerializeField]
    private Animator m_animator = null;

    [SerializeField, Header("Series")]
    private ZalnoviaTextPro m_seriesTitle = null;

    [SerializeField]
    private ZalnoviaImage m_seriesLogo = null;

    [SerializeField, Header("Player")]
    private ZalnoviaText m_rivalName = null;

    [SerializeField]
    private ZalnoviaImage m_rivalPic = null;

    [SerializeField]
    private AnimatedNumber m_playerWinnings = null;

    [SerializeField]
    private AnimatedNumber m_playerFlags = null;

    [SerializeField]
    private ZalnoviaText m_playerPoints = null;

    [SerializeField]
    private ZalnoviaText m_playerFlagDelta = null;


    [SerializeField, Header("Rival")]
    private ZalnoviaText m_playerName = null;

    [SerializeField]
    private ZalnoviaImage m_playerPic = null;

    [SerializeField]
    private AnimatedNumber m_rivalWinnings = null;

    [SerializeField]
    private AnimatedNumber m_rivalFlags = null;

    [SerializeField]
    private ZalnoviaText m_rivalFlagDelta = null;

    [SerializeField]
    private ZalnoviaText m_rivalPoints = null;

    [SerializeField, Header("Winnings")]
    private AnimatedNumber m_wager = null;

    [SerializeField]
    private ZalnoviaText m_crateLabel = null;

    [SerializeField]
    private UICrateIcon m_crateIcon = null;

    /// <summary>
    /// These deltas are set by setWinnings; the flag deltas are clamped so each resulting count
    /// stays between 0 and the series' m_maxFlags.
    /// </summary>
    private int playerFlagDelta;
    private int rivalFlagDelta;
    private int playerGoldDelta;
    private int rivalGoldDelta;
    /// <summary>
    /// Starts as Draw, so calling Skip before setWinnings has run plays the draw state.
    /// </summary>
    private RaceResult result = RaceResult.Draw;
    /// <summary>
    /// When RaceManager.Track is a different track from this one, setWinnings runs again. The field
    /// starts null, so the first race with a track is paid.
    /// </summary>
    private AITrack m_paidTrack;

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        m_playerName.text = ZalnoviaSaveManager<Save>.Current.m_playerName;
        m_rivalName.text = m_rival.Current.m_username;
        m_rivalPic.sprite = m_rival.Current.m_profilePic;
        m_seriesTitle.text = SeriesList.Instance.CurrentSeries.m_seriesTitle;
        m_seriesLogo.sprite = SeriesList.Instance.CurrentSeries.m_seriesImage;
        if (m_paidTrack != RaceManager.Track)
        {
            m_paidTrack = RaceManager.Track;
            setWinnings();
        }
    }

    public override void OnHasTransitionedIn()
    { 
        base.OnHasTransitionedIn();
        m_animator.SetBool("Started", true);
    }

    public override void OnHasTransitionedOut()
    {
        m_animator.SetBool("Started", false);
        base.OnHasTransitionedOut();
    }

    /// <summary>
    /// The deltas are reset first so that only the result branch sets them. With a wager of 100, a
    /// win gives the player 200 gold and the rival none, while a draw gives 100 to each.
    /// </summary>
    void setWinnings()
    {
        playerFlagDelta = 0;
        playerGoldDelta = 0;
        rivalFlagDelta = 0;
        rivalGoldDelta = 0;

        Series currentSeries = SeriesList.Instance.CurrentSeries;
        CrateType cratetype = CrateType.Standard;

        result = RaceManager.Track.Result;

        switch (result)
        {
            case RaceResult.PlayerWon:
                playerFlagDelta = currentSeries.m_trophiesGainedOnWin;
                rivalFlagDelta = -currentSeries.m_trophiesLostOnLoss;
                playerGoldDelta = currentSeries.m_wager * 2;
                m_animator.SetBool("PlayerWon", true);
                m_animator.SetBool("RivalWon", false);
                // Only a win adds a crate, of type Standard, and only then are the crate icon and
                // label set.
                m_crateInventory.AddCrate(cratetype);
                m_crateIcon.CrateType = cratetype;
                m_crateLabel.text = currentSeries.m_seriesTitle+ " " + cratetype + " Crate";
                break;
            case RaceResult.RivalWon:
                rivalFlagDelta = currentSeries.m_trophiesGainedOnWin;
                playerFlagDelta = -currentSeries.m_trophiesLostOnLoss;
                rivalGoldDelta = currentSeries.m_wager * 2;
                m_animator.SetBool("PlayerWon", false);
                m_animator.SetBool("RivalWon", true);
                break;
            case RaceResult.Draw:
                playerGoldDelta = currentSeries.m_wager;
                rivalGoldDelta = currentSeries.m_wager;
                m_animator.SetBool("PlayerWon", false);
                m_animator.SetBool("RivalWon", false);
                break;
            default:
                // An unknown result throws before anything reaches crate points or the
                // leaderboard.
                throw new ArgumentOutOfRangeException();
        }

        TeamInfo playerTeam = RaceManager.Track.GetTeam(Team.Player);
        TeamInfo opponentTeam = RaceManager.Track.GetTeam(Team.Opponent);

        int maxFlags = currentSeries.m_maxFlags;
        // The flags of the series raced, where ApplyPlayerWinnings adds them.
        int flags = SeriesList.Instance.CurrentSeriesIndex == (int)SeriesLibrary.Factions.F2
            ? ZalnoviaSaveManager<Save>.Current.m_series2Flags : ZalnoviaSaveManager<Save>.Current.m_series1Flags;

        // These clamps keep the player's flags between 0 and maxFlags. With maxFlags 100, 95 flags
        // and a win of +10, the delta becomes +5; with 3 flags and a loss of -10, it becomes -3.
        if (flags + playerFlagDelta > maxFlags)
        {
            playerFlagDelta = maxFlags - flags;
        }

        if (flags + playerFlagDelta < 0)
        {
            playerFlagDelta = -flags;
        }

        // The rival is clamped the same way against its own m_flagCount, which is only read here.
        if (m_rival.Current.m_flagCount + rivalFlagDelta > maxFlags)
        {
            rivalFlagDelta = maxFlags - m_rival.Current.m_flagCount;
        }

        if (m_rival.Current.m_flagCount + rivalFlagDelta < 0)
        {
            rivalFlagDelta = -m_rival.Current.m_flagCount;
        }

        // Set Points
        m_playerPoints.text = string.Format("{0} PTS", playerTeam.m_score);
        m_rivalPoints.text = string.Format("{0} PTS", opponentTeam.m_score);

        // Flags
        m_playerFlags.m_format = "{0}/" + maxFlags;
        // The counters run from the current count to the clamped total; for example, 95/100 counts
        // up to 100/100.
        m_playerFlags.m_startValue = flags;
        m_playerFlags.m_endValue = Math.Max(0, m_playerFlags.m_startValue + playerFlagDelta);
        // A delta of zero is shown as "+0" in the gain colour.
        m_playerFlagDelta.text = playerFlagDelta < 0 ? playerFlagDelta.ToString() : "+" + playerFlagDelta;
        m_playerFlagDelta.color = playerFlagDelta < 0 ? Palette.Instance.LoseResourceColor : Palette.Instance.GainResourceColor;

        m_rivalFlags.m_format = "{0}/" + maxFlags;
        m_rivalFlags.m_startValue = m_rival.Current.m_flagCount;
        m_rivalFlags.m_endValue = Math.Max(0, m_rival.Current.m_flagCount + rivalFlagDelta);
        m_rivalFlagDelta.text = rivalFlagDelta < 0 ? rivalFlagDelta.ToString() : "+" + rivalFlagDelta;
        m_rivalFlagDelta.color = rivalFlagDelta < 0 ? Palette.Instance.LoseResourceColor : Palette.Instance.GainResourceColor;

        //Winnings
        m_playerWinnings.m_startValue = 0;
        // Gold counts up from 0 to the delta, while the wager counts down to 0.
        m_playerWinnings.m_endValue = playerGoldDelta;

        m_rivalWinnings.m_startValue = 0;
        m_rivalWinnings.m_endValue = rivalGoldDelta;

        m_wager.m_startValue = currentSeries.m_wager;
        m_wager.m_endValue = 0;

        //Add to crate points
        m_crateInventory.AddRaceCratePoints(playerTeam.m_score);

        // Crate points come from the player's race score whatever the result. Only the player's
        // gold and flags are applied here; the rival's deltas are used for display only.
        m_leaderboard.ApplyPlayerWinnings(playerGoldDelta, playerFlagDelta, SeriesList.Instance.CurrentSeriesIndex);
		ZalnoviaSingleton<AnalyticsCollector>.Get.UserUpdateEvent();
    }

    /// <summary>
    /// A zero-length crossfade jumps straight to the finished state of the stored result, cutting
    /// the reveal animation short.
    /// </summary>
    public void Skip()
    {
        switch (result)
        {
            case RaceResult.PlayerWon:
                m_animator.CrossFade("Player Won Finished", 0f);
                break;
            case RaceResult.RivalWon:
                m_animator.CrossFade("Rival Won Finished", 0f);
                break;
            case RaceResult.Draw:
                m_animator.CrossFade("Draw Finished", 0f);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
