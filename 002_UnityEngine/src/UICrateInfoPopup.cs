/*
 * Shows the details of the crate in one inventory slot and lets the player either start its unlock
 * timer or spend premium currency to skip the wait. RefreshContent takes the slot index as its
 * payload, loads that slot and its crate definition, fills the title and icon, and then runs three
 * helpers in order: unlock info, card counts and button wiring. The two button handlers act on the
 * slot and index cached by the last refresh. startUnlock redraws the popup by calling
 * RefreshContent again, while unlockCrate spends currency, closes the popup and routes to the
 * open-crate screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UICrateInfoPopup : ZalnoviaScreenBase
{
    [SerializeField, Header("Crate Info Popup")]
    private CrateInventory m_crateInventory;
    [SerializeField]
    private ZalnoviaTextPro m_titleSeries;
    [SerializeField]
    private ZalnoviaText m_titleCrate;
    [SerializeField]
    private UICrateIcon m_crateIcon;
    [SerializeField, Header("Card Drops")]
    private ZalnoviaText m_numberOfTotalCards;
    [SerializeField]
    private ZalnoviaText m_numberOfRareCards;
    [SerializeField]
    private ZalnoviaText m_numberOfEpicCards;
    [SerializeField]
    private GameObject m_rareParent;
    [SerializeField]
    private GameObject m_epicParent;
    [SerializeField]
    private GameObject m_guaranteedParent;
    [SerializeField, Header("Unlock Info")]
    private CountdownTimer m_timeToUnlock;
    [SerializeField]
    private UIButtonSpawner m_unlockNowButton;
    [SerializeField]
    private UIButtonSpawner m_startUnlockButton;

    private int m_slotIndex;
    private CrateSlot m_crateSlot;
    private CrateDefinition m_crateDefinition;

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);

        // The payload must be a boxed int, because the unboxing cast throws for any other type.
        m_slotIndex = (int)payload;
        m_crateSlot = m_crateInventory.GetCrateInSlot(m_slotIndex);
        // The definition is fetched with a fixed first argument of 1 together with this slot's
        // crate type.
        m_crateDefinition = m_crateInventory.GetCrateDefinition(1, m_crateSlot.m_crateType);

        m_crateIcon.CrateType = m_crateSlot.m_crateType;
        m_titleCrate.text = m_crateDefinition.DisplayName;

        refreshUnlockInfo();
        refreshCardNumbers();
        refreshUnlockButtons();
    }

    private void refreshUnlockInfo()
    {
        m_unlockNowButton.gameObject.SetActive(m_crateSlot.IsUnlocking);
        m_startUnlockButton.gameObject.SetActive(!m_crateSlot.IsUnlocking);
        // The start button is usable only while the inventory reports no crate unlocking, which
        // keeps to one unlock at a time.
        m_startUnlockButton.Button.interactable = m_crateInventory.NumUnlocking == 0;

        if (m_crateSlot.IsUnlocking)
        {
            m_timeToUnlock.enabled = true;
            m_timeToUnlock.TargetDate = m_crateSlot.m_unlockDate;
            m_unlockNowButton.SetupPurchase(ZalnoviaSaveManager<Save>.Current.PremiumCurrency, m_crateSlot.HurryCost, Palette.Instance.PremiumCurrencyImage);

            return;
        }

        // The timer is switched off so it does not overwrite the label with a countdown.
        // TotalHours is a double, so 2 hours shows "2h" and 90 minutes shows "1.5h", while 30
        // minutes gives TotalHours 0.5 and falls through to "30m".
        m_timeToUnlock.enabled = false;
        System.TimeSpan unlockTime = CrateSlot.OpeningTime(m_crateSlot.m_crateType);
        if (unlockTime.TotalHours >= 1)
        {
            m_timeToUnlock.GetComponent<ZalnoviaTextPro>().text = unlockTime.TotalHours + "h";
        }
        else
        {
            m_timeToUnlock.GetComponent<ZalnoviaTextPro>().text = unlockTime.TotalMinutes + "m";
        }
    }

    private void refreshCardNumbers()
    {
        int numberOfTotalCards = m_crateDefinition.GuaranteedTotalCards;
        int numberOfRareCards = m_crateDefinition.GuaranteedRareCards;
        int numberOfEpicCards = m_crateDefinition.GuaranteedEpicCards;

        // For example, 5 guaranteed cards shows "X5 CARDS".
        m_numberOfTotalCards.text = string.Format("X{0} CARDS", numberOfTotalCards);
        m_numberOfRareCards.text =  string.Format("X{0} RARE", numberOfRareCards);
        m_numberOfEpicCards.text = string.Format("X{0} EPIC", numberOfEpicCards);

        m_rareParent.SetActive(numberOfRareCards > 0);
        m_epicParent.SetActive(numberOfEpicCards > 0);
        // With 0 rare and 1 epic, the rare row is hidden, the epic row is shown, and the
        // guaranteed header is shown.
        m_guaranteedParent.SetActive((numberOfRareCards > 0) || (numberOfEpicCards > 0));
    }

    private void refreshUnlockButtons()
    {
        // Listeners are cleared before adding because RefreshContent runs many times, and stacked
        // handlers would fire once for each refresh.
        m_unlockNowButton.Button.onClick.RemoveAllListeners();
        m_unlockNowButton.Button.onClick.AddListener(unlockCrate);

        m_startUnlockButton.Button.onClick.RemoveAllListeners();
        m_startUnlockButton.Button.onClick.AddListener(startUnlock);

        // This check only switches the button off and never back on.
        if (ZalnoviaSaveManager<Save>.Current.PremiumCurrency < m_crateSlot.HurryCost)
        {
            m_unlockNowButton.Button.interactable = false;
        }
    }

    private void unlockCrate()
    {
        // Funds are checked again at click time because the balance may have changed since the
        // popup was drawn.
        if (ZalnoviaSaveManager<Save>.Current.PremiumCurrency >= m_crateSlot.HurryCost)
        {
            ZalnoviaSaveManager<Save>.Current.ChangePremiumCurrency(-m_crateSlot.HurryCost, "CreateCooldownSkip"); // SPEND MONEY ON INSTANT GRATIFICATION (CRATE)
            // The unlock date is set to the earliest possible DateTime before the popup closes and
            // the open-crate screen gets this slot index.
            m_crateSlot.m_unlockDate = System.DateTime.MinValue;
            Close();

            
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.OpenCrateScreen, m_slotIndex);
        }
    }

    private void startUnlock()
    {
        if (!m_crateSlot.IsUnlocking && m_crateInventory.NumUnlocking == 0)
        {
            // Start Unlock
            m_crateInventory.BeginUnlockCrate(m_slotIndex);
            // The slot index is boxed again as the payload, so the popup redraws from the slot's
            // new state.
            RefreshContent(m_slotIndex);
        }
    }
}
