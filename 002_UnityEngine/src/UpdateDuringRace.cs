/*
 * Base class that calls refresh every updateInterval seconds of real time while RaceManager
 * reports a race mode other than None. The loop starts on MultiplayerEventCode.RaceStarted, or at
 * once on enable if a race is already running. It stops when the mode returns to None or the
 * component is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class UpdateDuringRace : MonoBehaviour
{
    protected float updateInterval = 0.5f;
    private List<RouterSubscription> m_subscriptions = new List<RouterSubscription>();

    protected void OnEnable()
    {
        m_subscriptions.Add(EventRouter.Global.Subscribe(startRace, MultiplayerEventCode.RaceStarted));

        if (RaceManager.GetRaceMode() != RaceManager.F1RaceMode.None)
        {
            startRace();
        }
    }

    protected void OnDisable()
    {
        foreach (RouterSubscription subscription in m_subscriptions)
        {
            subscription.Dispose();
        }
        m_subscriptions.Clear();

        StopAllCoroutines();
    }

    private void startRace()
    {
        // Stopping first keeps a repeated RaceStarted from running two loops at once.
        StopAllCoroutines();
        StartCoroutine(updateLoop());
    }

    protected abstract void refresh();

    protected virtual IEnumerator updateLoop()
    {
        while (RaceManager.GetRaceMode() != RaceManager.F1RaceMode.None)
        {
            refresh();
            yield return new WaitForSecondsRealtime(updateInterval);
        }
    }
}
