/*
 * Tyre badge whose colour, letter and fill are set through two write-only properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITyreIcon : MonoBehaviour
{
	[SerializeField]
	ZalnoviaImage m_tyreOuterCircle;
	[SerializeField]
	ZalnoviaText m_tyreLetter;
	
	/// <summary>
	/// Soft, hard and wet take their palette colour and letter. None makes both parts fully
	/// transparent and clears the letter. Any other value leaves the icon unchanged.
	/// </summary>
	public ETyreType TyreType
	{
		set
		{
			Palette palette = Palette.Instance;
			
			switch(value)
			{
				case ETyreType.Soft:
					m_tyreOuterCircle.color = palette.SoftTyres;
					m_tyreLetter.color = palette.SoftTyres;
					m_tyreLetter.text = "S";
					break;
	
				case ETyreType.Hard:
					m_tyreOuterCircle.color = palette.HardTyres;
					m_tyreLetter.color = palette.HardTyres;
					m_tyreLetter.text = "H";
					break;
	
				case ETyreType.Wet:
					m_tyreOuterCircle.color = palette.WetTyres;
					m_tyreLetter.color = palette.WetTyres;
					m_tyreLetter.text = "W";
					break;
					
				case ETyreType.None:
					m_tyreOuterCircle.color = new Color(0f, 0f, 0f, 0f);
					m_tyreLetter.color = new Color(0f, 0f, 0f, 0f);
					m_tyreLetter.text = string.Empty;
					break;
			}
		}
	}
	/// <summary>
	/// The wear value goes straight into the outer circle's fill amount.
	/// </summary>
	public float TyreWear
	{
		set
		{
			m_tyreOuterCircle.fillAmount = value;
		}
	}
}
