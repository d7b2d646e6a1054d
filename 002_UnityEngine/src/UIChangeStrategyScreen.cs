using System;
using UnityEngine;
using TagSystem;

/// <summary>
/// Change strategy screen, returns to the race finished screen when the race ends
/// </summary>
public class UIChangeStrategyScreen : ZalnoviaScreenBase
{
    public override void OnWillTransitionIn()
    {
		base.OnWillTransitionIn();

        // Subscribing here means the screen leaves for the results screen even if the race ends
        // while it is open.
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(RaceFinished, MultiplayerEventCode.RaceFinished));
    }

    private void RaceFinished()
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceFinishedScreen);
    }
}
