/*
 * On each refresh, writes the selected driver's current lap and the race's lap count into two
 * labels.
 */
using UnityEngine.UI;
using UnityEngine;

public class LapCounter : UpdateDuringRace {
    [SerializeField]
    private Text labelCurrent;

    [SerializeField]
    private Text labelTotal;

    protected override void refresh() {
        labelCurrent.text = RaceManager.SelectedDriverCurrentLap.ToString();
        labelTotal.text = RaceManager.LapCount.ToString();
    }
}
