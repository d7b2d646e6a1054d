using UnityEngine;

/// <summary>
/// Bottom navigation bar with home and cards buttons and a card upgrade notification badge.
/// </summary>
public class UIBottomBar : ZalnoviaScreenBase
{
    [SerializeField] [Header("Bottom Bar")]
    private NotificationBadge m_cardsNotificationBadge;
    [SerializeField]
    private CardInventory m_cardInventory;
    [SerializeField] private CrateInventory m_crateInventory;

    #region IUIMethods
    ///<inheritdoc />
    override public void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        // Each loadout change recounts the badge; the subscription is kept in m_eventSubscriptions
        // with the base class's others.
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(updateNotificationCount, F1EventCode.LoadoutChanged));
    }

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);
        updateNotificationCount();
    }

    /// <summary>
    /// Triggered by Home button. Move to home screen.
    /// </summary>
    public void ClickHomeButton()
    {
        // open home screen
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.HomeScreen);
    }

    /// <summary>
    /// Triggered by cards button. Move to cards screen.
    /// </summary>
    public void ClickCardsButton()
    {
        // open cards screen
        ZalnoviaSaveManager<Save>.Current.m_showCardNotifications = false;
        updateNotificationCount();
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.CardsScreen);
    }
    #endregion

    #region BottomBarMethods
    private void updateNotificationCount(object payload = null)
    {
        // With notifications off the badge is hidden no matter how many cards can be upgraded.
        if (ZalnoviaSaveManager<Save>.Current.m_showCardNotifications == false)
        {
            m_cardsNotificationBadge.gameObject.SetActive(false);
            return;
        }
        int upgradeableCards = m_cardInventory.UpgradeableCardCount();
        // A count of zero hides the badge, but the count is still written.
        m_cardsNotificationBadge.gameObject.SetActive(upgradeableCards > 0);
        m_cardsNotificationBadge.Count = upgradeableCards;
    }
    #endregion
}
