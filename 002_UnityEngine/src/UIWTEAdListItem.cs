/*
 * Fills one row of the WTE ad list from an ad definition and the saved m_wteIndex. It sets a
 * 1-based number, watched and current markers, a crate colour or custom sprite, an optional label
 * and the currency amounts. Optional references are null-checked; m_number and both toggles must
 * be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWTEAdListItem : MonoBehaviour
{
    [SerializeField]
    ZalnoviaText           m_number;
    [SerializeField]
    ZalnoviaImage          m_image;
    [SerializeField]
    GameObject          m_watchedToggle;
    [SerializeField]
    GameObject          m_currentVideoToggle;

    [Header("Currencies")]
    [SerializeField]
    GameObject          m_softCurrencyParent;
    [SerializeField]
    ZalnoviaText           m_softCurrencyText;
    [SerializeField]
    GameObject          m_premiumCurrencyParent;
    [SerializeField]
    ZalnoviaText           m_premiumCurrencyText;


    [Header("Crate")]
    [SerializeField]
    ZalnoviaText           m_customLabel;


    public void Show(int index, WTEPromotionAd ad)
    {
        // With a saved m_wteIndex of 2, rows 0 and 1 show as watched, row 2 as current, and later
        // rows as neither.
        var isCurrent   = ZalnoviaSaveManager<Save>.Current.m_wteIndex == index;
        var hasWatched  = ZalnoviaSaveManager<Save>.Current.m_wteIndex > index;
 
        m_number.text   = (index + 1).ToString();

        if (m_image != null)
        {
            // A crate type takes priority: the image is shown and tinted with the crate's palette
            // colour, and any custom sprite is ignored. Neither branch hides the image.
            if (ad.CrateType != CrateType.None)
            {
                var crateColor  = Palette.Instance.Crate(ad.CrateType);
                m_image.gameObject.SetActive(ad.CrateType != CrateType.None);
                m_image.color   = crateColor;
            }
            else if (ad.CustomSprite != null)
            {
                m_image.sprite = ad.CustomSprite;
            }
        }

        if (m_customLabel != null)
        {
            if (!string.IsNullOrEmpty(ad.CustomLabel))
            {
                m_customLabel.text = ad.CustomLabel;
                // The label's parent object is toggled, not the label itself.
                m_customLabel.transform.parent.gameObject.SetActive(true);
                m_customLabel.color = Palette.Instance.Crate(ad.CrateType);
            }
            else
            {
                m_customLabel.transform.parent.gameObject.SetActive(false);
            }
        }

        m_watchedToggle.SetActive(hasWatched);
        m_currentVideoToggle.SetActive(isCurrent);

        if (m_softCurrencyParent != null)
        {
            m_softCurrencyParent.SetActive(ad.IsSoftCurrency);
        }

        if (m_softCurrencyText != null)
        {
            // "N0" gives group separators and no decimals, for example 12500 as "12,500" in an
            // English culture.
            m_softCurrencyText.text = ad.SoftCurrency.ToString("N0");
        }

        if (m_premiumCurrencyParent != null)
        {
            m_premiumCurrencyParent.SetActive(ad.IsPremiumCurrency);
        }

        if (m_premiumCurrencyText != null)
        {
            m_premiumCurrencyText.text = ad.PremiumCurrency.ToString("N0");
        }
    }
}
