using UnityEngine;
using System.Collections;

/// <summary>
/// Initialises the race and shows the start lights countdown, then moves on to the race screen.
/// </summary>
public class UICountdownScreen : ZalnoviaScreenBase
{
    [SerializeField]
    private ZalnoviaImage[] lights;
    private Color[] m_lightColors;
    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        // The race is initialised before the lights are hidden, so it is ready once the countdown
        // coroutine starts.
        RaceManager.InitRace();
        // The lights' own colours are kept the first time, since the last countdown greys them.
        if (m_lightColors == null) m_lightColors = System.Array.ConvertAll(lights, l => l.color);
        for (var index = 0; index < lights.Length; index++)
        {
            lights[index].gameObject.SetActive(false);
            lights[index].color = m_lightColors[index];
        }
    }

    public override void OnHasTransitionedIn()
    {
        base.OnHasTransitionedIn();
        StartCoroutine(raceCountdown());
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();
        RaceManager.OnCountdownComplete();
    }

    IEnumerator raceCountdown()
    {
        for (var i = 0; i < 5; i++)
        {
            // Lights come in pairs: step i turns on entries 2i and 2i+1, so the array needs at
            // least 10 entries for the five steps.
            var l = i * 2;
            lights[l].gameObject.SetActive(true);
            lights[l + 1].gameObject.SetActive(true);
            EventRouter.Global.RouteEvent(MultiplayerEventCode.ShowRaceCountdown, i);
            yield return new WaitForSecondsRealtime(1.0f);
        }

        // After the last second every light is greyed out, marking the start, before moving on to
        // the race screen.
        foreach (var l in lights){
            l.color = Color.gray;
        }

        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceScreen);
    }
}
