using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderboardScrollerItem : ZalnoviaScrollerItem
{
    [SerializeField] ZalnoviaText m_playerName;
    [SerializeField] ZalnoviaText m_reward;
    [SerializeField] ZalnoviaImage m_bgd;
    public Color normalColor;
    public Color highlightColor;

    protected override void OnIndexChanged(int index)
    {
        base.OnIndexChanged(index);

        // Row 5 is shown as the local player, highlighted.
        if (index == 5)
        {
            this.m_playerName.text = ZalnoviaSaveManager<Save>.Current.m_playerName;
            this.m_playerName.color = normalColor;
            this.m_reward.color = normalColor;
            this.m_itemText.color = normalColor;
            this.m_bgd.color = highlightColor;
        }
        else
        {
            this.m_playerName.text = "Other player";
            this.m_playerName.color = Color.white;
            this.m_reward.color = Color.white;
            this.m_itemText.color = Color.white;
            this.m_bgd.color = normalColor;
        }

        // Only the first ten rows show a reward.
        if (index < 10)
        {
            this.m_reward.text = "50,000";
            m_reward.gameObject.SetActive(true);
        }
        else
        {
            m_reward.gameObject.SetActive(false);
        }
    }
}
