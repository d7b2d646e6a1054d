/*
 * Fills this object's image to the track wetness, clamped to 0–1, on each refresh.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrackRainMeter : UpdateDuringRace
{
    private ZalnoviaImage slider;

    private void Awake()
    {
        slider = GetComponent<ZalnoviaImage>();
    }

    protected override void refresh()
    {
        slider.fillAmount = Mathf.Clamp01(RaceManager.TrackWetness);
    }
}
