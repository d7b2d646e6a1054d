// Stand-in for the maker's device and outside services: singletons (plain and asset), ads, local
// notifications, player prefs, analytics, core helpers and gesture checks. Nothing leaves the
// machine: each service logs what it is asked to do and keeps what it needs in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalnovia
{
    internal static class NamespaceMarker
    {
    }
}

namespace Zalnovia.Analytics
{
    internal static class NamespaceMarker
    {
    }
}

namespace ZalnoviaEngine
{
    internal static class NamespaceMarker
    {
    }
}

/// <summary>
/// One shared instance of T, made by Create or on first Get.
/// </summary>
public static class ZalnoviaSingleton<T>
    where T : class, new()
{
    static T s_instance;

    public static T Get
    {
        get { return Create(); }
    }

    public static T Create()
    {
        if (s_instance == null)
        {
            s_instance = new T();
        }
        return s_instance;
    }
}

/// <summary>
/// An asset with one shared instance, loaded from Resources/<type name> on first use.
/// </summary>
public class SingletonScriptableObject<T> : ScriptableObject
    where T : ScriptableObject
{
    static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = Resources.Load<T>(typeof(T).Name);
            }
            return s_instance;
        }
    }
}

public static class ZalnoviaAdType
{
    public const int ANTIPIRACY_REWARDS = -2;
}

/// <summary>
/// Rewarded ads: an ad plays for one frame, then AdClosed fires (the reward is earned).
/// </summary>
public class ZalnoviaAds
{
    class AdPlayer : MonoBehaviour
    {
    }

    readonly HashSet<int> m_cached = new HashSet<int>();
    AdPlayer m_player;

    public static event Action AdClosed;

    public static bool IsShowingAd { get; private set; }

    public bool IsAdCached(int adType)
    {
        return m_cached.Contains(adType);
    }

    public void CacheAd(int adType)
    {
        Debug.Log("[Ads] Cache ad " + adType);
        m_cached.Add(adType);
    }

    public void ShowAd(int adType)
    {
        Debug.Log("[Ads] Show ad " + adType);
        m_cached.Remove(adType);
        IsShowingAd = true;
        if (m_player == null)
        {
            m_player = new GameObject("ZalnoviaAds").AddComponent<AdPlayer>();
        }
        m_player.StartCoroutine(PlayAd());
    }

    IEnumerator PlayAd()
    {
        yield return null;
        IsShowingAd = false;
        Debug.Log("[Ads] Ad closed");
        if (AdClosed != null)
        {
            AdClosed();
        }
    }
}

/// <summary>
/// Local notifications: scheduled ones are kept in a list until removed or received.
/// </summary>
public class ZalnoviaNotifications
{
    [Serializable]
    public class ZalnoviaNotificationDef
    {
        public string m_sTitle;
        public string m_sBody;
        public int m_nBadgeNumber;
        public int m_nFireSecondsFromNow;
    }

    static readonly List<KeyValuePair<DateTime, ZalnoviaNotificationDef>> s_scheduled = new List<KeyValuePair<DateTime, ZalnoviaNotificationDef>>();

    /// <summary>
    /// The scheduled notifications, in the order they were added.
    /// </summary>
    public static IEnumerable<ZalnoviaNotificationDef> Scheduled
    {
        get { return s_scheduled.ConvertAll(n => n.Value); }
    }

    public static void RemoveAllLocalNotifications()
    {
        Debug.Log("[Notifications] Remove all");
        s_scheduled.Clear();
    }

    /// <summary>
    /// Keeps a copy, as the caller reuses its definition.
    /// </summary>
    public static void AddLocalNotification(ZalnoviaNotificationDef notification)
    {
        Debug.Log("[Notifications] Add \"" + notification.m_sTitle + "\" in " + notification.m_nFireSecondsFromNow + " s");
        ZalnoviaNotificationDef copy = new ZalnoviaNotificationDef
        {
            m_sTitle = notification.m_sTitle,
            m_sBody = notification.m_sBody,
            m_nBadgeNumber = notification.m_nBadgeNumber,
            m_nFireSecondsFromNow = notification.m_nFireSecondsFromNow
        };
        s_scheduled.Add(new KeyValuePair<DateTime, ZalnoviaNotificationDef>(DateTime.Now.AddSeconds(copy.m_nFireSecondsFromNow), copy));
    }

    /// <summary>
    /// The notifications whose time has come are received: logged and taken off the schedule.
    /// </summary>
    public static void ProcessReceivedNotifications()
    {
        foreach (KeyValuePair<DateTime, ZalnoviaNotificationDef> n in s_scheduled.FindAll(n => n.Key <= DateTime.Now))
        {
            Debug.Log("[Notifications] Received \"" + n.Value.m_sTitle + "\"");
            s_scheduled.Remove(n);
        }
    }
}

public class ZalnoviaPlayerPrefs
{
    public static ZalnoviaPlayerPrefs LocalPrefs
    {
        get { return ZalnoviaSingleton<ZalnoviaPlayerPrefs>.Get; }
    }

    public void Save(bool force)
    {
        PlayerPrefs.Save();
    }
}

/// <summary>
/// Analytics events, logged with their arguments.
/// </summary>
public class AnalyticsCollector
{
    /// <summary>
    /// The easy-loadouts test group; off unless set.
    /// </summary>
    public bool IsEasyMode { get; set; }

    public void CurrencySpent(string currency, int amount, string reason)
    {
        Log("CurrencySpent", currency, amount, reason);
    }

    public void CurrencyGiven(string currency, int amount, string reason)
    {
        Log("CurrencyGiven", currency, amount, reason);
    }

    public void CustomEvent(string eventName)
    {
        Log("CustomEvent", eventName);
    }

    public void FTUEStep(int stage, FTUEStep step)
    {
        Log("FTUEStep", stage, step);
    }

    public void SkipFTUE()
    {
        Log("SkipFTUE");
    }

    public void RaceStarted()
    {
        Log("RaceStarted");
    }

    public void RaceComplete(RaceResult result)
    {
        Log("RaceComplete", result);
    }

    public void QualifyingComplete()
    {
        Log("QualifyingComplete");
    }

    public void UserUpdateEvent()
    {
        Log("UserUpdateEvent");
    }

    public void VideoWatched(string itemType, int amount)
    {
        Log("VideoWatched", itemType, amount);
    }

    public void AwardCard(string name, int amount, int series, CrateType crateType, string rarity, string type)
    {
        Log("AwardCard", name, amount, series, crateType, rarity, type);
    }

    public void CrateClaimed(CrateType crateType, int commons, int rares, int epics)
    {
        Log("CrateClaimed", crateType, commons, rares, epics);
    }

    public void UpgradePurchased(string name, string rarity, string type, string guid)
    {
        Log("UpgradePurchased", name, rarity, type, guid);
    }

    static void Log(string eventName, params object[] args)
    {
        Debug.Log("[Analytics] " + eventName + "(" + string.Join(", ", args) + ")");
    }
}

public static class ZalnoviaCore
{
    public static string Localise(LocalisationKeys key, params object[] args)
    {
        return ZalnoviaText.Localise(key, args);
    }

    public static string GetBundleVersion()
    {
        return typeof(ZalnoviaCore).Assembly.GetName().Version.ToString();
    }

    public static long GetProcessMemUsed()
    {
        return Environment.WorkingSet;
    }
}

/// <summary>
/// Touch gesture checks; with no touch screen every press and drag is allowed.
/// </summary>
public static class GestureController
{
    public static bool CanDrag
    {
        get { return true; }
    }

    public static bool CanPressButton(float delay, bool allowMultitouch)
    {
        return true;
    }
}
