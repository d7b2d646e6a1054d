/*
 * On each RefreshContent, fills the top bar from RaceManager: the current and next weather
 * indicators, the grand prix name in upper case, and the country flag sprite.
 */
using UnityEngine;
using TMPro;

public class UIQualifyingTopBar : ZalnoviaScreenBase
{
    [SerializeField]
    private UIWeatherIndicator currentWeather;

    [SerializeField]
    private UIWeatherIndicator raceWeather;

    [SerializeField]
    private ZalnoviaImage m_trackFlag;

    [SerializeField]
    private ZalnoviaText m_trackName;

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);
        currentWeather.Weather = RaceManager.CurrentWeather;
        raceWeather.Weather = RaceManager.NextWeather;
        m_trackName.text = RaceManager.TrackData.GrandPrixName.ToUpper();
        m_trackFlag.sprite = RaceManager.TrackData.CountryFlag;
    }
}
