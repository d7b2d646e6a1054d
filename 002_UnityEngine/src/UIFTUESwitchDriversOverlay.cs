/*
 * Shows a speech bubble when the overlay transitions in and hides it once a SwitchDriver event is
 * routed.
 */
using UnityEngine;

public class UIFTUESwitchDriversOverlay : ZalnoviaScreenBase
{
    [SerializeField]
    private GameObject m_speechBubble;

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        m_speechBubble.gameObject.SetActive(true);
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(onSwitchDrivers, MultiplayerEventCode.SwitchDriver));
    }

    void onSwitchDrivers()
    {
        m_speechBubble.gameObject.SetActive(false);
    }
}
