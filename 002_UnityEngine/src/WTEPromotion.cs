/*
 * Asset defining a WTE promotion: the ordered ads that the saved m_wteIndex counts through, a
 * localised name and the reset cycle length. FormerlySerializedAs keeps data saved under the old
 * public field names.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "F1/Prototype/WTE Promotion")]
public class WTEPromotion : ScriptableObject
{
    [FormerlySerializedAs("Ads")]
    [SerializeField]
    WTEPromotionAd[]    m_ads;
    [FormerlySerializedAs("PromotionName")]
    [SerializeField]
    LocalisedString     m_promotionName         = "Promotion";
    [FormerlySerializedAs("ResetTimeInSeconds")]
    [SerializeField]
    [Tooltip("Reset cycle duration in seconds. 600 = 10 minutes, 86400 = 24 hours")]
    float               m_resetTimeInSeconds    = 60;


    public string               PromotionName   { get { return m_promotionName.Value; } }
    public float                ResetTime       { get { return m_resetTimeInSeconds; } }
    public WTEPromotionAd[]     Ads             { get { return m_ads; } }


    public WTEPromotionAd GetAd(int index)
    {
        return m_ads[index];
    }


    /// <summary>
    /// True while index names an ad: with three ads, 0 to 2 give true and 3 gives false.
    /// </summary>
    public bool DoesHaveMoreAds(int index)
    {
        return index < m_ads.Length;
    }
} 
