/*
 * Draws one numeric stat as a value label, a main fill bar, and a delta bar with a signed label
 * that shows how the stat differs from a reference value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICardStat : MonoBehaviour
{
	public string Name {
		set {
			if(m_attributeNameLabel != null) {
				m_attributeNameLabel.text = value;
			}
		}
	}

	[SerializeField, Tooltip("Not Required")] private ZalnoviaText m_attributeNameLabel;
	[SerializeField] private Color m_equippedColor;
	[SerializeField, Header("Stat")] 
	private ZalnoviaText m_statLabel;
	[SerializeField] private FillBar m_statbar;
	[Header("Delta")]
	[SerializeField] private ZalnoviaText m_deltaLabel;
	[SerializeField] private FillBar m_deltabar;

	private float m_max;
    
	/// <summary>
	/// Both bars are filled to currentTotal over 0 to max, the delta bar in m_equippedColor, and
	/// the delta label is cleared.
	/// </summary>
	public void ShowEquipped(int max, int currentTotal, int currentItem) {
		m_max = max;
		m_statbar.ShowDelta(0, m_max, 0, currentTotal);
		m_statLabel.text = currentTotal.ToString();
		m_deltabar.ShowDelta(0, max, 0, currentTotal);
		m_deltabar.Color = m_equippedColor;
		m_deltaLabel.text = string.Empty;
	} 

	public void Compare(int max, int selected, int equipped) {
		m_max = max;
		m_statbar.ShowDelta(0, m_max, 0, selected);
		m_statLabel.text = selected.ToString();

		// For max 300, selected 220 and equipped 180 the delta is 40: the delta bar gets 180 then
		// 220 in the positive colour and the label reads +40; in both signed branches the lower
		// value is passed before the higher.
		int delta = selected - equipped;
		if ( delta > 0 ) {
			m_deltabar.ShowDelta(0, max, equipped, selected);
			m_deltabar.Color = Palette.Instance.CompareDeltaPositive;
			m_deltaLabel.text = "+" + delta;
			m_deltaLabel.color = Palette.Instance.CompareDeltaPositive;
		} else if ( delta < 0 ) {
			m_deltabar.ShowDelta(0, max, selected, equipped);
			m_deltabar.Color = Palette.Instance.CompareDeltaNegative;
			m_deltaLabel.text = delta.ToString();
			m_deltaLabel.color = Palette.Instance.CompareDeltaNegative;
		} else {
			// With no difference, all four delta-bar arguments are zero and only the label text is
			// reset; the bar and label colours stay from the last call.
			m_deltabar.ShowDelta(0, 0, 0, 0);
			m_deltaLabel.text = string.Empty;
		}
	} 

	/// <summary>
	/// Like Compare, but the reference is currentTotal and the other end is currentTotal + delta: a
	/// total of 100 with delta -20 passes 80 then 100 and labels -20, while the main bar still
	/// shows currentTotal.
	/// </summary>
	public void ShowEffectOnTotal(int max, int currentTotal, int delta = 0) {
		m_max = max;
		m_statbar.ShowDelta(0, m_max, 0, currentTotal);
		m_statLabel.text = currentTotal.ToString();
		if ( delta > 0 ) {
			m_deltabar.ShowDelta(0, max, currentTotal, currentTotal + delta);
			m_deltabar.Color = Palette.Instance.CompareDeltaPositive;
			m_deltaLabel.text = "+" + delta;
			m_deltaLabel.color = Palette.Instance.CompareDeltaPositive;
		} else if ( delta < 0 ) {
			m_deltabar.ShowDelta(0, max, currentTotal + delta, currentTotal);
			m_deltabar.Color = Palette.Instance.CompareDeltaNegative;
			m_deltaLabel.text = delta.ToString();
			m_deltaLabel.color = Palette.Instance.CompareDeltaNegative;
		} else {
			m_deltabar.ShowDelta(0, 0, 0, 0);
			m_deltaLabel.text = string.Empty;
		}
	}
}
