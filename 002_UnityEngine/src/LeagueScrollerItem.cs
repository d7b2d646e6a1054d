using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeagueScrollerItem : ZalnoviaScrollerItem
{
    [SerializeField] Leaderboard m_leaderboard;
    [SerializeField] ZalnoviaText m_playerName;
    [SerializeField] ZalnoviaText m_reward;
    [SerializeField] ZalnoviaImage m_bgd;
    public Color normalColor;
    public Color highlightColor;

    protected override void OnIndexChanged(int index)
    {
        base.OnIndexChanged(index);
        DisplayLeaderboardRow(index);
    }

    /// <summary>
    /// Shows the leaderboard entry at this 0-based index: rank, name and gold. The player's row
    /// shows the save's current name, which may be given or changed after the entry was made.
    /// </summary>
    public void DisplayLeaderboardRow(int index)
    {
        var entry = m_leaderboard.GetEntry(index);
        this.m_itemText.text = (index + 1).ToString();
        this.m_playerName.text = entry.m_isPlayer ? SaveManager.Current.m_playerName : entry.m_playerName;
        this.m_reward.text = entry.m_gold.ToString("N0");

        // The local player's row is highlighted.
        if (entry.m_isPlayer)
        {
            this.m_playerName.color = normalColor;
            this.m_reward.color = normalColor;
            this.m_itemText.color = normalColor;
            this.m_bgd.color = highlightColor;
        }
        else
        {
            this.m_playerName.color = Color.white;
            this.m_reward.color = Color.white;
            this.m_itemText.color = Color.white;
            this.m_bgd.color = normalColor;
        }
    }
}
