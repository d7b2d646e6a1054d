/*
 * Counts down in minutes and seconds to the next weather change, but only in real-time race mode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIWeatherTime : MonoBehaviour 
{
	private ZalnoviaText m_text;
	private int m_time = 0;

	void Awake()
	{
		m_text = GetComponent<ZalnoviaText>();
	}

	void Update()
	{
		if(RaceManager.HasInstance && RaceManager.GetRaceMode() == RaceManager.F1RaceMode.RealTime)
		{
			int timeRemainingSeconds = (int)RaceManager.TimeToNextWeather;
			
			// The text is rebuilt only when the whole-second value changes.
			if(timeRemainingSeconds != m_time)
			{
				m_time = timeRemainingSeconds;
				
				// weather not due yet so clear text
				if(timeRemainingSeconds >= 60 * 60)
				{
					m_text.text = string.Empty;
				}
				else
				{
					// 125 seconds shows as "2:05", with seconds always padded to two digits.
					m_text.text = string.Format("{0}:{1:00}", timeRemainingSeconds / 60, timeRemainingSeconds % 60);
				}
			}
		}
	}
}
