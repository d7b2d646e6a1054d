/*
 * Top bar that shows the current profile's username, flag count and picture. It redraws on
 * RefreshContent, on transition in, and on each ProfileDataChanged event while shown. The event
 * subscription made on transition in is disposed on transition out.
 */
using System;
using UnityEngine;
using TMPro;

public class UIPlayerBar : ZalnoviaScreenBase
{
    [SerializeField]
    private PlayerProfile m_playerProfile;

    [SerializeField]
    private ZalnoviaTextPro m_teamNameLabel;

    [SerializeField]
    private ZalnoviaTextPro m_flagCountLabel;

    [SerializeField]
    private ZalnoviaImage m_profilePicture;

    /// <summary>
    /// Set only by OnWillTransitionIn. OnWillTransitionOut disposes it without a null check, so
    /// transitions must arrive in in-then-out order.
    /// </summary>
    private RouterSubscription m_currencyChangedEventListener;

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);
        refreshPlayerData();
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        m_currencyChangedEventListener = EventRouter.Global.Subscribe(refreshPlayerData, F1EventCode.ProfileDataChanged);
        refreshPlayerData();
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        m_currencyChangedEventListener.Dispose();
        m_currencyChangedEventListener = null;
    }

    private void refreshPlayerData()
    {
        m_teamNameLabel.text = m_playerProfile.Current.m_username;
        m_flagCountLabel.text = m_playerProfile.Current.m_flagCount.ToString();
        m_profilePicture.sprite = m_playerProfile.Current.m_profilePic;
    }
}
