/*
 * Shows the palette's icon for a weather type. The image component is fetched on the first set, so
 * the setter also works before any other setup.
 */
using UnityEngine;

[RequireComponent(typeof(ZalnoviaImage))]
public class UIWeatherIndicator : MonoBehaviour 
{
	private WeatherType m_weatherType;
	private ZalnoviaImage m_icon;

	public WeatherType Weather
	{
		get
		{
			return m_weatherType;
		}
		set
		{
			m_weatherType = value;
			if(m_icon == null) 
			{
				m_icon = GetComponent<ZalnoviaImage>();
			}

			m_icon.sprite = Palette.Instance.WeatherIcon(m_weatherType);
		}
	}
}
