/*
 * Leaderboard screen with four scrolling lists and a division header. On transition in, it sets
 * the division label and icon and points the countdown at the division end time saved in the save.
 * It then snaps the lists to the player and starts a coroutine. Each real-time second, that
 * coroutine shows the view-divisions button or the view-results button. The coroutine stops on
 * transition out.
 */
using UnityEngine;
using System.Collections;

public class UILeaderboardScreen : ZalnoviaScreenBase
{
    [SerializeField]
    private Leaderboard m_leaderboardData;

    [SerializeField]
    private ZalnoviaScrollRect m_myLeagueScrollRect;
    [SerializeField]
    private ZalnoviaScrollRect m_friendScrollRect;
    [SerializeField]
    private ZalnoviaScrollRect m_globalScrollRect;
    [SerializeField]
    private ZalnoviaScrollRect m_divisionScrollRect;

    [SerializeField]
    private CountdownTimer m_countdownTimer;
    [SerializeField]
    private ZalnoviaText m_divisionLabel;
    [SerializeField]
    private ZalnoviaImage m_divisionIcon;

    [SerializeField]
    private Sprite[] m_divisionSprites;

    [SerializeField]
    private UIButtonSpawner m_viewDivisionsBtn;
    [SerializeField]
    private ZalnoviaButton m_viewResultsBtn;

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        var playerDivision = m_leaderboardData.CurrentDivisionsData.DIVISION;
        m_divisionLabel.text = playerDivision.ToString();
        // The sprite array is indexed by the division's enum value.
        m_divisionIcon.sprite = m_divisionSprites[(int)(playerDivision)];

        m_countdownTimer.TargetDate = ZalnoviaSaveManager<Save>.Current.m_divisionEndTime;

        Recenter();

        StartCoroutine(EverySecond());
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();

        StopAllCoroutines();
    }

    IEnumerator EverySecond()
    {
        while(true)
        {
            // Once the leaderboard has ended, the results button replaces the divisions button.
            var hasSeenResults = m_leaderboardData.HasEnded;

            m_viewDivisionsBtn.gameObject.SetActive(!hasSeenResults);
            m_viewResultsBtn.gameObject.SetActive(hasSeenResults);

            yield return new WaitForSecondsRealtime(1.0f);
        }
    }

    public void Recenter()
    {
        // Position is 1-based and Snap takes an item index, so rank 1 snaps to item 0.
        m_myLeagueScrollRect.Snap(m_leaderboardData.GetPlayerPosition()-1);
        m_friendScrollRect.Snap(m_leaderboardData.GetPlayerPosition()-1);
        m_globalScrollRect.Snap(m_leaderboardData.GetPlayerPosition()-1);
        // Divisions are counted from the end of the list. With ItemCount 5, division 0 snaps to
        // item 4 and division 4 snaps to item 0.
        m_divisionScrollRect.Snap(m_divisionScrollRect.ItemCount - (ZalnoviaSaveManager<Save>.Current.m_currentDivision+1));
    }
}
