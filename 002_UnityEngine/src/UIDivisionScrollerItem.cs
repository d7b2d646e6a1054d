/*
 * Fills one row of the division list with the division's name, rank icon and the bonus percentage
 * it gives to driver-card drops.
 */
using UnityEngine;

public class UIDivisionScrollerItem : ZalnoviaScrollerItem
{
    [SerializeField]
    private Divisions m_divisions;

    [SerializeField]
    private ZalnoviaImage m_icon;

    [SerializeField]
    private ZalnoviaText m_cardDropLabel;

    [SerializeField]
    private Sprite[] m_rankSprites;

    protected override void OnIndexChanged(int index)
    {
        base.OnIndexChanged(index);
        // The list is reversed so row 0 shows the last entry of dataArray.
        index = m_divisions.dataArray.Length - 1 - index;
        DivisionsData divisionData = m_divisions.dataArray[index];

        m_itemText.text = divisionData.DIVISION.ToString();
        // The sprite uses the reversed index, so m_rankSprites must follow the same order as
        // dataArray.
        m_icon.sprite = m_rankSprites[index];

        // A multiplier of 1.25 gives 125 - 100 = 25, shown as "+25%". The int cast truncates any
        // fractional percent.
        int cardDrop = (int)(divisionData.Carddropmultiplier * 100F) - 100;
        if (divisionData.DIVISION == Division.Beginner)
        {
            m_cardDropLabel.text = "None";
        }
        else
        {
            m_cardDropLabel.text = string.Format("+{0}% driver cards in crates", cardDrop);
        }
    }
}
