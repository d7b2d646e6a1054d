using UnityEngine;

/// <summary>
/// One series of the series screen: its title and wager. A series past the highest one reached is
/// locked, showing the flags it needs, and cannot be picked; the series screen raises the highest
/// reached when it shows an unlock, then refreshes the list.
/// </summary>
public class UISeriesScrollerItem : ZalnoviaScrollerItem
{
    [SerializeField]
    private ZalnoviaText m_wager;

    [SerializeField]
    private GameObject m_locked;

    [SerializeField]
    private ZalnoviaText m_flagRequirement;

    [SerializeField]
    private ZalnoviaButton m_button;

    protected override void OnIndexChanged(int index)
    {
        base.OnIndexChanged(index);
        Series series = SeriesList.Instance.m_series[index];
        bool locked = index > ZalnoviaSaveManager<Save>.Current.m_highestSeriesReached;

        m_itemText.text = series.m_seriesTitle;
        m_wager.text = string.Format("Entry {0}", series.m_wager);
        m_flagRequirement.text = string.Format("Locked: {0} flags to unlock", series.m_flagRequirement);
        m_locked.SetActive(locked);
        m_button.interactable = !locked;
    }
}
