/*
 * Defines racing series as editor data and tracks which series and track are current. A SeriesList
 * asset registers itself as the static Instance when Unity enables it, and remembers the first
 * series of FTUE type. CurrentSeries returns that FTUE series while FTUEConfiguration reports a
 * practice race, and otherwise the one chosen by SelectSeries. PickRandomTrack then sets the track
 * that CurrentRace reads, and GetTeamLoadout reads loadouts from the current series.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs the track data for one race with the weather used for it.
/// </summary>
[System.Serializable]
public class SeriesRaceData
{
    public F1TrackData TrackData;
    public WeatherSystem Weather;
}

[System.Serializable]
public class Series
{
    public string m_seriesTitle;
    public string m_seriesDifficulty;
    public SeriesType m_seriesType;
    public Sprite m_seriesImage;
    public int m_maxFlags;
    public int m_flagRequirement;
    public int m_trophiesGainedOnWin;
    public int m_trophiesLostOnLoss;
    public int m_wager;

    [Header("Races")]
    public string[] m_races;
    /// <summary>
    /// CurrentRace and PickRandomTrack index this array, not m_races.
    /// </summary>
    public SeriesRaceData[] m_raceDatas;

    [Header("Loadouts")]
    public TeamLoadout PlayerLoadout;
    public TeamLoadout EasyPlayerLoadout;
    public TeamLoadout RivalLoadout;
    public TeamLoadout EasyRivalLoadout;
    public TeamLoadout Mercedes;
    public TeamLoadout EasyMercedes;
    public TeamLoadout Ferrari;
    public TeamLoadout EasyFerrari;
    public TeamLoadout RedBull;
    public TeamLoadout EasyRedBull;
    public TeamLoadout ForceIndia;
    public TeamLoadout EasyForceIndia;
    public TeamLoadout Williams;
    public TeamLoadout EasyWilliams;
}

[CreateAssetMenu(menuName = "F1/Prototype/Series List")]
public class SeriesList : ScriptableObject
{
    /// <summary>
    /// Set in OnEnable, so it holds whichever SeriesList asset was enabled last, and it is null
    /// before any is.
    /// </summary>
    static SeriesList m_instance;
    int m_ftueSeries;
    public Series[] m_series;
    int m_currentSeries;
    int m_currentTrack;

    [SerializeField]
    TeamLoadout DefaultLoadout;

    public static SeriesList Instance
    {
        get
        {
            return m_instance;
        }
    }

    void OnEnable()
    {
        m_instance = this;
        m_ftueSeries = 0;

        // If no series has FTUE type, m_ftueSeries stays 0 and the first series serves instead.
        for (int i = 0; i < m_series.Length; i++)
        {
            if (m_series[i].m_seriesType == SeriesType.FTUE)
            {
                m_ftueSeries = i;
                break;
            }
        }
    }

    public int CurrentSeriesIndex
    {
        get
        {
            return m_currentSeries;
        }
    }

    public Series CurrentSeries
    {
        get
        {
            if (FTUEConfiguration.IsFTUEInPracticeRace())
            {
                return m_series[m_ftueSeries];
            }
            else
            {
                return m_series[m_currentSeries];
            }
        }
    }

    public SeriesRaceData CurrentRace
    {
        get
        {
            return CurrentSeries.m_raceDatas[m_currentTrack];
        }
    }

    public void SelectSeries(int index)
    {
        if (index < 0 || index >= m_series.Length)
        {
            Debug.LogError("Invalid series index " + index);
        }

        m_currentSeries = index;

        Debug.Log("Selected series: " + CurrentSeries.m_seriesTitle);
    }

    public SeriesRaceData PickRandomTrack()
    {
        Series series = this.CurrentSeries;
        // The int overload of Random.Range excludes its maximum, so three races give 0, 1 or 2.
        int index = Random.Range(0, series.m_raceDatas.Length);

        Debug.Log("Randomly picked track " + index);

        m_currentTrack = index;
        return CurrentSeries.m_raceDatas[m_currentTrack];
    }

    public TeamLoadout GetTeamLoadout(Team team)
    {
        Series current = this.CurrentSeries;
        // In easy mode each team uses its Easy loadout when one is assigned, and otherwise its
        // normal one. Teams without a case, and any null result, fall back to DefaultLoadout.
        bool isEasy = ZalnoviaSingleton<AnalyticsCollector>.Get.IsEasyMode;
        TeamLoadout loadout = null;

        switch (team)
        {
            case Team.Player:
                loadout = isEasy && current.EasyPlayerLoadout !=  null ? current.EasyPlayerLoadout : current.PlayerLoadout;
                break;
            case Team.Opponent:
                loadout = isEasy && current.EasyRivalLoadout != null ? current.EasyRivalLoadout : current.RivalLoadout;
                break;
            case Team.Mercedes:
                loadout = isEasy && current.EasyMercedes != null ? current.EasyMercedes : current.Mercedes;
                break;
            case Team.Ferrari:
                loadout = isEasy && current.EasyFerrari != null ? current.EasyFerrari : current.Ferrari;
                break;
            case Team.Redbull:
                loadout = isEasy && current.EasyRedBull != null ? current.EasyRedBull : current.RedBull;
                break;
            case Team.Forceindia:
                loadout = isEasy && current.EasyForceIndia != null ? current.EasyForceIndia : current.ForceIndia;
                break;
            case Team.Williams:
                loadout = isEasy && current.EasyWilliams != null ? current.EasyWilliams : current.Williams;
                break;
            default:
                loadout = this.DefaultLoadout;
                break;
        }

        return loadout != null ? loadout : DefaultLoadout;
    }

    public int NewSeriesUnlocked()
    {
        // Returns the first series beyond the highest reached whose positive flag requirement the
        // save's flag total meets. For example, highest 1, 7 flags and series 2 needing 6 gives 2.
        // Because i must exceed m_highestSeriesReached, the loop cannot return 0 while that value
        // is 0 or more, so 0 means nothing new.
        for (var i = 0; i < m_series.Length; ++i)
            if (i > ZalnoviaSaveManager<Save>.Current.m_highestSeriesReached && m_series[i].m_flagRequirement > 0 
                && ZalnoviaSaveManager<Save>.Current.FlagTotal() >= m_series[i].m_flagRequirement)
                return i;

        return 0;
    }
    
}
