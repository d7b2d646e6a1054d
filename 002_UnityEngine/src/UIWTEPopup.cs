/*
 * Shows the WTE promotion by rebuilding the ad list from F1GameRules' promotion and the saved
 * m_wteIndex, and plays a rewarded ad on request. When the ad closes, OnBackFromAd grants the
 * reward for the current index and updates the earned text. It then advances and saves the index,
 * refreshes the screen and caches the next ad. A true payload to RefreshContent starts the next
 * video right after the refresh.
 */
using UnityEngine;

public class UIWTEPopup : ZalnoviaScreenBase
{
    [Header("WTE Popup")]
    [SerializeField]
    CrateInventory              m_playerCrateInventory;
    [SerializeField]
    UIButtonSpawner             m_watchNext;
    [SerializeField]
    Transform                   m_adsParent;
    [SerializeField]
    GameObject                  m_adTemplate;
    [SerializeField]
    UIWTEAdListItem             m_lastAd;
    [SerializeField]
    CountdownTimer              m_wteTimer;
    [SerializeField]
    ZalnoviaImage                  m_earnCoinImage;
    [SerializeField]
    ZalnoviaText                   m_earnReward;
    [SerializeField]
    GameObject                  m_earnedSection;

    [Header("Button Texts")]
    [SerializeField]
    LocalisedString             m_buttonFirstAd;
    [SerializeField]
    LocalisedString             m_buttonWatchNext;
    [SerializeField]
    LocalisedString             m_buttonNoMoreAds;

    /// <summary>
    /// The earn label's first text, captured once and then used as the format string for every
    /// reward. Without it, the second reward would be formatted from the first reward's result.
    /// </summary>
    string                      m_earnRewardsLabel;


    #region ZalnoviaScreenBase
    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);

        // A non-null payload must be a boxed bool; true hides the earned section and plays the
        // next ad.
        var watchVideoNow   = payload != null ? (bool)payload : false;
        m_earnedSection.SetActive(!watchVideoNow);

        if (string.IsNullOrEmpty(m_earnRewardsLabel))
        {
            m_earnRewardsLabel = m_earnReward.text;
        }

        var promotion   = F1GameRules.Instance.WTEPromotion;
        var index       = ZalnoviaSaveManager<Save>.Current.m_wteIndex;


        m_adTemplate.SetActive(false);

        m_wteTimer.TargetDate = ZalnoviaSaveManager<Save>.Current.m_nextWTEResetTime;

        // DestroyImmediate removes the child at once, so childCount drops on each pass. Destroy is
        // deferred to the end of the frame, and with it this loop would never end.
        while (m_adsParent.childCount > 0)
        {
            DestroyImmediate(m_adsParent.GetChild(0).gameObject);
        }

        var ads = promotion.Ads;
        // Every ad except the last is cloned from the hidden template. The last goes to the
        // dedicated m_lastAd row, so the promotion needs at least one ad.
        for (int i = 0; i < ads.Length - 1; ++i)
        {
            var go      = Instantiate(m_adTemplate, m_adsParent);
            var item    = go.GetComponent<UIWTEAdListItem>();
            item.Show(i, ads[i]);
            go.SetActive(true);
        }

        m_lastAd.Show(ads.Length - 1, ads[ads.Length - 1]);
        // Hidden once every ad has been watched.
        m_watchNext.gameObject.SetActive(index < ads.Length);

        if (index == 0)
        {
            m_watchNext.text    = (string)m_buttonFirstAd;
        }
        else
        {
            m_watchNext.text = (string)m_buttonWatchNext;
        }

        if (watchVideoNow)
        {
            WatchNextVideo();
        }
    }
    #endregion


    public void WatchNextVideo()
    {
        var promotion = F1GameRules.Instance.WTEPromotion;

        if (ZalnoviaSaveManager<Save>.Current.m_wteIndex < promotion.Ads.Length)
        {
            var currentAd       = promotion.Ads[ZalnoviaSaveManager<Save>.Current.m_wteIndex];        
            // The handler is attached before ShowAd so the close event is caught. OnBackFromAd
            // detaches it; one left from an ad that never closed is taken off first, so it is
            // never attached twice.
            ZalnoviaAds.AdClosed   -= OnBackFromAd;
            ZalnoviaAds.AdClosed   += OnBackFromAd;

            ZalnoviaSingleton<ZalnoviaAds>.Get.ShowAd(ZalnoviaAdType.ANTIPIRACY_REWARDS);

        }
    }


    /// <summary>
    /// Runs on each AdClosed while attached and rewards the ad at the saved index. Both currency
    /// amounts are added, whether zero or not. Analytics reports soft currency, else premium
    /// currency, else crates, using the first match only.
    /// </summary>
    void OnBackFromAd()
    {
        var promotion   = F1GameRules.Instance.WTEPromotion;
        var currentAd   = promotion.Ads[ZalnoviaSaveManager<Save>.Current.m_wteIndex];

        ZalnoviaSaveManager<Save>.Current.ChangeSoftCurrency(currentAd.SoftCurrency, "RewardedAds");
        ZalnoviaSaveManager<Save>.Current.ChangePremiumCurrency(currentAd.PremiumCurrency, "RewardedAds");

        var itemType    = string.Empty;
        var totalAmount = 0;
        if (currentAd.IsSoftCurrency)
        {
            itemType    = "SoftCurrency";
            totalAmount = currentAd.SoftCurrency;
        }
        else if (currentAd.IsPremiumCurrency)
        {
            itemType    = "PremiumCurrency";
            totalAmount = currentAd.PremiumCurrency;
        }
        else if (currentAd.IsCrate)
        {
            itemType    = "Crate";
            totalAmount = currentAd.NumberOfCrates;
        }

        ZalnoviaSingleton<AnalyticsCollector>.Get.VideoWatched(itemType, totalAmount);

        if (currentAd.CrateType != CrateType.None)
        {
            for (int i = 0; i < currentAd.NumberOfCrates; ++i)
            {
                m_playerCrateInventory.AddCrate(currentAd.CrateType);
            }
        }

        m_earnCoinImage.gameObject.SetActive(currentAd.IsSoftCurrency);

        if (!string.IsNullOrEmpty(currentAd.CustomLabel))
        {
            m_earnReward.text = string.Format(m_earnRewardsLabel, currentAd.CustomLabel);
        }
        else if (currentAd.IsSoftCurrency)
        {
            m_earnReward.text = string.Format(m_earnRewardsLabel, currentAd.SoftCurrency.ToString("N0"));
        }
        else if (currentAd.IsPremiumCurrency)
        {
            m_earnReward.text = string.Format(m_earnRewardsLabel, currentAd.PremiumCurrency.ToString("N0"));
        }
        


        // The index is advanced and saved before the refresh so that the rebuilt list marks this
        // ad as watched.
        ZalnoviaSaveManager<Save>.Current.m_wteIndex++;
        SaveManager.Save();

        // false keeps the earned section visible and does not chain another video.
        RefreshContent(false);

        ZalnoviaAds.AdClosed   -= OnBackFromAd;

        if (ZalnoviaSaveManager<Save>.Current.m_wteIndex < promotion.Ads.Length)
        {
            ZalnoviaSingleton<ZalnoviaAds>.Get.CacheAd(ZalnoviaAdType.ANTIPIRACY_REWARDS);
        }
    }
}
