/*
 * Opens one crate and shows its prizes one per tap. RefreshContent reads the payload as a slot
 * index, where two negative constants stand for the free and pole crates, checks that a real slot
 * holds an unlocked crate, then opens it through the inventory into a queue of prizes and saves.
 * The first tap plays the open animation and shows the first prize; later taps start a coroutine
 * that waits for the animator to reach its idle state before dequeuing the next prize, and a tap
 * on an empty queue returns home. setupPrizeGraphics fills either a currency panel or the card
 * panel for each prize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RestKit;

public class UIOpenCrateScreen : ZalnoviaScreenBase {
    /// <summary>
    /// Negative payloads mark crates that live outside the slots; any other value is a slot index.
    /// </summary>
    public const int SLOT_INDEX_FREE = -1;
    public const int SLOT_INDEX_POLE = -2;

    int m_slotIndex;
    CrateType m_cratetype;

    [SerializeField] private ZalnoviaText m_debugText;
    [SerializeField] private ZalnoviaTextPro m_tapText;

    [SerializeField] private CrateInventory m_crateInventory;
    [SerializeField] private CardInventory m_cardInventory;
    [SerializeField] private Animator m_animator;

    [Header("Prize Card")]
    [SerializeField] private UILootCard m_cardPrefab;
    [SerializeField] private Transform m_cardContainer;
    [SerializeField] private ZalnoviaImage m_currencyFrame;
    [SerializeField] private ZalnoviaImage m_currencyIcon;
    [SerializeField] private ZalnoviaText m_currencyName;
    [SerializeField] private AnimatedNumber m_prizeNumber;
    [SerializeField] private AnimatedFillBar m_animatedFillBar;
    [SerializeField] private Sprite m_softCurrencySprite;
    [SerializeField] private Sprite m_premiumCurrencySprite;
    [SerializeField] private ZalnoviaText m_prizeName;
    [SerializeField] private ZalnoviaText m_prizeRarity;
    [SerializeField] private ZalnoviaImage m_upgradeIcon;
    [SerializeField] private ZalnoviaText m_upgradeHint;
    [SerializeField] private ZalnoviaTextPro m_prizeCount;
    [SerializeField] private ZalnoviaText m_deltaText;

    [SerializeField] private UICrateIcon m_crateIcon;

    /// <summary>
    /// Filled by openCrate and drained one prize per tap.
    /// </summary>
    Queue<Prize> prizes;
    UILootCard m_uicard;
    /// <summary>
    /// False until the first tap, which plays the open animation instead of advancing.
    /// </summary>
    bool opened;
    /// <summary>
    /// Handle to the pending next-prize wait, so a later tap can stop it.
    /// </summary>
    Coroutine m_showPrize;

    protected override void Awake() {
        base.Awake();
        // One card is created here and reused for every card prize, centred by a mid-point anchor.
        m_uicard = Instantiate<UILootCard>(m_cardPrefab, m_cardContainer);
        var rt = m_uicard.GetComponent<RectTransform>();
        rt.anchorMax = rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
    }

    public override void RefreshContent(object payload) {
        base.RefreshContent(payload);

        opened = false;
        m_debugText.text = string.Empty;
        m_tapText.gameObject.SetActive(true);

        // The payload must be a boxed int; unboxing any other type throws.
        m_slotIndex = (int)payload;
        if (m_slotIndex == SLOT_INDEX_FREE) {
            m_cratetype = CrateType.Free;
        } else if (m_slotIndex == SLOT_INDEX_POLE) {
            m_cratetype = CrateType.Pole;
        } else {
            var crateSlot = m_crateInventory.GetCrateInSlot(m_slotIndex);
            // An empty or still-unlocking slot sends the player home without opening anything.
            if (crateSlot == null) {
                Debug.LogError("Tried to open a crate in an empty slot");
                backToHomeScreen();
                return;
            }
            if (!crateSlot.Unlocked) {
                Debug.LogError("Tried to open a crate that is still unlocking");
                backToHomeScreen();
                return;
            }
            m_cratetype = crateSlot.m_crateType;
        }

        m_crateIcon.CrateType = m_cratetype;

        openCrate();
        // Shows how many prizes remain before the first tap.
        updatePrizesCount();
    }

    private void openCrate() {
        switch (m_cratetype) {
            case CrateType.Free:
                prizes = m_crateInventory.OpenFreeCrate();
                break;
            case CrateType.Pole:
                prizes = m_crateInventory.OpenRaceCrate();
                break;
            default:
                prizes = m_crateInventory.OpenCrate(m_slotIndex);
                break;
        }
        // The inventory leaves saving to its caller: this keeps the cards, the emptied slot and
        // the reset race or free-crate timer on disk.
        SaveManager.Save();
    }

    public void TapScreen() {
        if (!opened) {
            FirstTap();
        } else if (prizes.Count > 0) {
            // A fast tap cancels the previous wait; its prize is still queued, so the new wait
            // shows it.
            if (m_showPrize != null) StopCoroutine(m_showPrize);

            m_showPrize = StartCoroutine(TapChest());
        } else {
            backToHomeScreen();
        }
    }

    private void FirstTap() {
        m_tapText.gameObject.SetActive(false);

        // Both reveal flags are cleared here; showPrize then sets the one matching the first
        // prize.
        m_animator.SetBool("Open", true);
        m_animator.SetBool("ShowGold", false);
        m_animator.SetBool("ShowCard", false);
        opened = true;

        showPrize(prizes.Dequeue());
    }

    private IEnumerator TapChest() {
        m_animator.SetBool("ShowGold", false);
        m_animator.SetBool("ShowCard", false);
        // Resetting before setting drops any leftover trigger, so one tap fires one transition.
        m_animator.ResetTrigger("NextPrize");
        m_animator.SetTrigger("NextPrize");

        // Polls every 0.1 s of real time until layer 0 is in "OpenIdle"; the prize stays queued
        // until then.
        while (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("OpenIdle")) {
            yield return new WaitForSecondsRealtime(0.1f);
        }

        Prize next = prizes.Dequeue();
        showPrize(next);
        // Cleared again so an unconsumed trigger cannot skip the next prize.
        m_animator.ResetTrigger("NextPrize");
    }

    private void showPrize(Prize prize) {
        setupPrizeGraphics(prize);

        // "CASH" and "PREMIUM" are currency prizes; any other string is treated as a card id.
        var isCurrency = prize.prize == "CASH" || prize.prize == "PREMIUM";
        m_animator.SetBool("ShowCard", !isCurrency);
        m_animator.SetBool("ShowGold", isCurrency);

        updatePrizesCount();
    }

    private void setupPrizeGraphics(Prize prize) {
        // "N0" adds group separators and no decimals, e.g. 1500 becomes "+1,500" in an English
        // culture.
        m_deltaText.text = "+" + prize.amount.ToString("N0");
        m_upgradeIcon.gameObject.SetActive(false);
        m_upgradeHint.gameObject.SetActive(false);

        switch (prize.prize) {
            case "CASH":
                m_currencyIcon.sprite = m_softCurrencySprite;
                m_currencyFrame.color = Palette.Instance.SoftCurrency;
                m_currencyName.text = "Gold";
                // The currency was already added when the crate opened, so the counter runs from
                // balance minus prize to balance: 1,000 with a 250 prize counts 750→1,000.
                m_prizeNumber.m_startValue = ZalnoviaSaveManager<Save>.Current.SoftCurrency - prize.amount;
                m_prizeNumber.m_endValue = ZalnoviaSaveManager<Save>.Current.SoftCurrency;
                m_prizeNumber.m_format = "{0:N0}";
                m_animatedFillBar.m_startValue = 0;
                m_animatedFillBar.m_endValue = 0;
            break;

            case "PREMIUM":
                m_currencyIcon.sprite = m_premiumCurrencySprite;
                m_currencyFrame.color = Palette.Instance.PremiumCurrency;
                m_currencyName.text = "Cash";
                m_prizeNumber.m_startValue = ZalnoviaSaveManager<Save>.Current.PremiumCurrency - prize.amount;
                m_prizeNumber.m_endValue = ZalnoviaSaveManager<Save>.Current.PremiumCurrency;
                m_prizeNumber.m_format = "{0:N0}";
                m_animatedFillBar.m_startValue = 0;
                m_animatedFillBar.m_endValue = 0;
            break;

            default:
                var cardsToUpgrade = 0;
                var name = string.Empty;
                var rarity = Rarity.Common;

                // The id is looked up as a level-1 component first, then as a driver; if neither
                // matches, an error is logged and the panel shows an empty name with Common
                // rarity.
                var component = CardLibrary.Instance.GetComponent(prize.prize, 1);
                if (component != null) {
                    var componentType = CardLibrary.Instance.GetType(component.Guid);
                    m_uicard.SetItem(component, componentType, prize.amount, 1);
                    cardsToUpgrade = component.CardsToUpgrade;
                    name = component.Name;
                    rarity = component.RARITY;
                } else {
                    var driver = CarComponentExtensions.GetDriver(CardLibrary.Instance.m_driverLibrary, prize.prize, 1, 0);
                    if (driver != null) {
                        m_uicard.SetDriver(driver, prize.amount, 1);
                        cardsToUpgrade = driver.CardsToUpgrade;
                        name = driver.Name;
                        rarity = driver.RARITY;
                    } else {
                        Debug.LogError("Not sure how to display prize: " + prize.prize);
                    }
                }

                // Hides the card's own progress, since this screen shows its own counter and bar.
                m_uicard.DisplayAsPrize();
                m_prizeName.text = name.ToUpper();
                m_prizeRarity.text = rarity.ToString().ToUpper();
                m_prizeRarity.color = Palette.Instance.CardRarity(rarity);

                // The inventory total already includes the prize: 7 cards after receiving 3, with
                // 10 needed, counts 4/10→7/10 and fills the bar from 4 to 7 of 10; the upgrade
                // icon and hint show once the total reaches 10.
                var totalCards = m_cardInventory.GetCards(prize.prize);
                m_prizeNumber.m_startValue = totalCards - prize.amount;
                m_prizeNumber.m_endValue = totalCards;
                m_prizeNumber.m_format = "{0}/" + cardsToUpgrade;
                m_upgradeIcon.gameObject.SetActive(totalCards >= cardsToUpgrade);
                m_upgradeHint.gameObject.SetActive(totalCards >= cardsToUpgrade);
                m_animatedFillBar.m_min = 0;
                m_animatedFillBar.m_max = cardsToUpgrade;
                m_animatedFillBar.m_startValue = totalCards - prize.amount;
                m_animatedFillBar.m_endValue = totalCards;
            break;
        }

        // Starts the counter animation for every prize type once its values are set.
        m_prizeNumber.Animate(0.5f, 1f);
    }

    private void backToHomeScreen() {
        // Closes the crate animation before leaving for the home screen.
        m_animator.SetBool("Open", false);
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.HomeScreen);
    }

    private void updatePrizesCount() {
        // Empty text while no crate has been opened yet.
        m_prizeCount.text = (prizes != null) ? prizes.Count.ToString() : string.Empty;
    }
}
