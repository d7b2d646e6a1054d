/*
 * Holds the persisted player state: setup and tutorial progress, series flags, currencies, cards
 * and upgrade levels, division and leaderboard data, equipped driver and part ids, crate timers
 * and settings. Currency changes made through the Set and Change methods save through SaveManager
 * and raise a CurrencyChanged event. When a reason is given, they also report the amount to
 * analytics. The SoftCurrency and PremiumCurrency properties write the fields with none of these
 * side effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Save : ZalnoviaSaveRoot
{
    public bool m_firstTimeSetup = true;
    public string m_playerName = "YOU";
    public int m_ftueStep = 0;
    public bool m_switchedDriversInFTUE = false;
    public int m_series1Flags;
    public int m_series2Flags;
    public int m_highestSeriesReached;
    public int m_racesFinished;
    public DateTime m_installDate;
    int m_softCurrency;
    int m_premiumCurrency;
    /// <summary>
    /// These start empty, so a newly constructed save has usable dictionaries.
    /// </summary>
    public Dictionary<string, int> m_cards = new Dictionary<string, int>();
    public Dictionary<string, int> m_upgradeLevels = new Dictionary<string, int>();
    public int m_currentDivision = 0;
    public DateTime m_divisionStartTime;
    public DateTime m_divisionEndTime;
    public List<LeaderboardEntry> m_leaderboard = new List<LeaderboardEntry>();
    public int m_lastLeaderboardPosition = 0;
    public string m_driver1Guid;
    public string m_driver2Guid;
    public string m_frontWing1Guid;
    public string m_rearWing1Guid;
    public string m_suspension1Guid;
    public string m_brake1Guid;
    public string m_engine1Guid;
    public string m_gearbox1Guid;
    public CrateSlot[] m_crateSlots;
    public int m_raceCrateProgress;
    public DateTime m_nextFreeCrateTime;
    public bool m_didOpenFirstFreeCrate;
    public int m_wteIndex;
    public DateTime m_nextWTEResetTime;
    public bool m_showCardNotifications = true;

    /// <summary>
    /// Sum of both series' flag counts; SeriesList.NewSeriesUnlocked compares it against each
    /// series' flag requirement.
    /// </summary>
    public int FlagTotal()
    {
        return m_series1Flags + m_series2Flags;
    }

    public string GetSoftCurrencyString()
    {
        // N0 adds group separators and no decimals in the current culture, so 12345 becomes 12,345
        // under an English culture.
        return m_softCurrency.ToString("N0");
    }

    public string GetPremiumCurrencyString()
    {
        return m_premiumCurrency.ToString("N0");
    }

    public void ChangeSoftCurrency(int value, string reason = "")
    {
        // A negative value spends. The sum goes through SetSoftCurrency, so saving, the event and
        // analytics all run.
        SetSoftCurrency(m_softCurrency + value, reason);
    }

    public void ChangePremiumCurrency(int value, string reason = "")
    {
        SetPremiumCurrency(m_premiumCurrency + value, reason);
    }

    public void SetSoftCurrency(int value, string reason = "")
    {
        // Setting the amount already held does nothing: no save, event or analytics.
        if (value != m_softCurrency)
        {
            int delta = value - m_softCurrency;
            m_softCurrency = value;
            SaveManager.Save();
            EventRouter.Global.RouteEvent(F1EventCode.CurrencyChanged);

            if (!String.IsNullOrEmpty(reason))
            {
                // Spending is reported as a positive amount: going from 500 to 350 gives delta
                // -150, sent as 150 Coins spent.
                if (delta < 0)
                {
                    delta = delta * (-1); 
                    ZalnoviaSingleton<AnalyticsCollector>.Get.CurrencySpent("Coins", delta, reason);
                }
                else
                {
                    ZalnoviaSingleton<AnalyticsCollector>.Get.CurrencyGiven("Coins", delta, reason);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors SetSoftCurrency, but analytics label this currency Cash.
    /// </summary>
    public void SetPremiumCurrency(int value, string reason = "")
    {
        if (value != m_premiumCurrency)
        {
            int delta = value - m_premiumCurrency;
            m_premiumCurrency = value;
            SaveManager.Save();
            EventRouter.Global.RouteEvent(F1EventCode.CurrencyChanged);

            if (!String.IsNullOrEmpty(reason))
            {
                if (delta < 0)
                {
                    delta = delta * (-1);
                    ZalnoviaSingleton<AnalyticsCollector>.Get.CurrencySpent("Cash", delta, reason);
                }
                else
                {
                    ZalnoviaSingleton<AnalyticsCollector>.Get.CurrencyGiven("Cash", delta, reason);
                }
            }
        }
    }

    public int SoftCurrency
    {
        // Writes the field directly, skipping the save, event and analytics that SetSoftCurrency
        // performs.
        set
        {
            m_softCurrency = value;
        }
        get
        {
            return m_softCurrency;
        }
    }

    public int PremiumCurrency
    {
        set
        {
            m_premiumCurrency = value;
        }
        get
        {
            return m_premiumCurrency;
        }
    }
}
