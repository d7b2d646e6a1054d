/*
 * Shows the player's division and leaderboard position and animates the player's row into place
 * among four neighbouring rows. On transition in, it picks the countdown or the standings label by
 * the division end time and fills the division title and icon. It then fills the neighbour rows
 * around the player's rank, chooses a starting row by comparing with the last saved position, and
 * stores the new position. After the transition, Animate steps the player row one place every half
 * second until it reaches endRow. Leaving saves the position, and Continue opens the series screen
 * when new series are unlocked.
 */
using UnityEngine;
using System.Collections;
using System;

public class UILeaderboardPositionUpdatedScreen : ZalnoviaScreenBase
{
    [SerializeField]
    [Header("Leaaderboard Position Updated")]
    private Leaderboard m_leaderboardData;

    [SerializeField]
    private CountdownTimer m_countdownTimer;
    [SerializeField]
    private ZalnoviaText m_standingsLabel;
    [SerializeField]
    private ZalnoviaText m_countdownLabel;
    [SerializeField]
    private ZalnoviaText m_leagueTitle;
    [SerializeField]
    private ZalnoviaImage m_leagueIconImage;

    [SerializeField]
    private Sprite[] m_leagueIconSprites;

    [SerializeField]
    [Header("Scroller Items")]
    private LeagueScrollerItem m_playerItem;
    [SerializeField]
    private LeagueScrollerItem[] m_items;

    /// <summary>
    /// Sibling indices among the five rows, the player row plus four m_items. Index 2 is the
    /// middle.
    /// </summary>
    int endRow = 2;
    int startRow = 2;

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        // Once the division end time has passed, the countdown is replaced by the standings label.
        var hasEnded = ZalnoviaSaveManager<Save>.Current.m_divisionEndTime <= DateTime.Now;

        m_countdownTimer.gameObject.SetActive(!hasEnded);
        m_countdownLabel.gameObject.SetActive(!hasEnded);
        m_standingsLabel.gameObject.SetActive(hasEnded);

        m_countdownTimer.TargetDate = ZalnoviaSaveManager<Save>.Current.m_divisionEndTime;

        var playerDivision = m_leaderboardData.CurrentDivisionsData.DIVISION;
        m_leagueTitle.text = playerDivision.ToString();
        // The sprite array is indexed by the division's enum value.
        m_leagueIconImage.sprite = m_leagueIconSprites[(int)playerDivision];

        var playerPosition = m_leaderboardData.GetPlayerPosition(); // 1==top spot
        // Rows take zero-based indices, so rank 1 is row 0.
        var idxPosition = playerPosition - 1;
        m_playerItem.DisplayLeaderboardRow(idxPosition);

        endRow = 2;
        startRow = 2;

        // A better rank starts the player row at the bottom (4) and climbs, a worse rank starts at
        // the top (0), and an unchanged rank starts in the middle. A last position of 100 counts
        // as an improvement and a last position of 1 as a drop. Example: last 10, now 7 gives
        // startRow 4.
        if(playerPosition < ZalnoviaSaveManager<Save>.Current.m_lastLeaderboardPosition || ZalnoviaSaveManager<Save>.Current.m_lastLeaderboardPosition == 100)
        {
            startRow = 4;
        }
        else if(playerPosition > ZalnoviaSaveManager<Save>.Current.m_lastLeaderboardPosition || ZalnoviaSaveManager<Save>.Current.m_lastLeaderboardPosition == 1)
        {
            startRow = 0;
        }

        // endRow puts the player at its true place among consecutive ranks. At rank 1, the items
        // show ranks 2 to 5 and the player sits at row 0.
        if(playerPosition == 1)// top spot
        {
            endRow = 0;
            m_items[0].DisplayLeaderboardRow(idxPosition + 1);
            m_items[1].DisplayLeaderboardRow(idxPosition + 2);
            m_items[2].DisplayLeaderboardRow(idxPosition + 3);
            m_items[3].DisplayLeaderboardRow(idxPosition + 4);
        }
        else if(playerPosition == 2)// 2nd spot
        {
            endRow = 1;
            m_items[0].DisplayLeaderboardRow(idxPosition - 1);
            m_items[1].DisplayLeaderboardRow(idxPosition + 1);
            m_items[2].DisplayLeaderboardRow(idxPosition + 2);
            m_items[3].DisplayLeaderboardRow(idxPosition + 3);
        }
        else if(playerPosition == 100) // bottom spot
        {
            endRow = 4;
            m_items[0].DisplayLeaderboardRow(idxPosition - 4);
            m_items[1].DisplayLeaderboardRow(idxPosition - 3);
            m_items[2].DisplayLeaderboardRow(idxPosition - 2);
            m_items[3].DisplayLeaderboardRow(idxPosition - 1);
        }
        else if (playerPosition == 99)// 2nd last spot
        {
            endRow = 3;
            m_items[0].DisplayLeaderboardRow(idxPosition - 3);
            m_items[1].DisplayLeaderboardRow(idxPosition - 2);
            m_items[2].DisplayLeaderboardRow(idxPosition - 1);
            m_items[3].DisplayLeaderboardRow(idxPosition + 1);
        }
        else // normal
        {
            m_items[0].DisplayLeaderboardRow(idxPosition - 2);
            m_items[1].DisplayLeaderboardRow(idxPosition - 1);
            m_items[2].DisplayLeaderboardRow(idxPosition + 1);
            m_items[3].DisplayLeaderboardRow(idxPosition + 2);
        }

        ZalnoviaSaveManager<Save>.Current.m_lastLeaderboardPosition = playerPosition;

        // Places the player row where the animation starts.
        this.m_playerItem.transform.SetSiblingIndex(startRow);
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();

        ZalnoviaSaveManager<Save>.Current.m_lastLeaderboardPosition = m_leaderboardData.GetPlayerPosition();
        SaveManager.Save();
    }

    public override void OnHasTransitionedIn()
    {
        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        var transform = this.m_playerItem.transform;

        Debug.Log(string.Format("Animating from row {0} to {1}", this.startRow, this.endRow));

        // Each step waits 0.5 real seconds, so moving from row 4 to row 2 takes about a second.
        // When startRow equals endRow, the loop does not run.
        while(transform.GetSiblingIndex() != endRow)
        {
            yield return new WaitForSecondsRealtime(0.5f);

            // The direction is fixed by comparing endRow with startRow, not by the row's current
            // index.
            if (this.endRow < this.startRow)
            {
                transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
            }
            else
            {
                transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
            }
        }
    }

    public void ClickContinue()
    {
        // Any unlocked new series sends the player to the series screen instead of home.
        var availableCustomSeries = SeriesList.Instance.NewSeriesUnlocked();
        if (availableCustomSeries > 0)
            GoToScreen(ScreenNames.SeriesScreen);
        else
            GoToScreen(ScreenNames.HomeScreen);
    }
}
