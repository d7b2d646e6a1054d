/*
 * Serializable bundle of five UI references for one qualifying run: four ZalnoviaText fields and
 * one UITyreIcon, for laps, tyres, aero, gears and gap.
 */
using System;
using UnityEngine;

[Serializable]
public struct UIQualifyingRun
{
    [SerializeField]
    public ZalnoviaText Laps;
    [SerializeField]
    public UITyreIcon Tyres;
    [SerializeField]
    public ZalnoviaText Aero;
    [SerializeField]
    public ZalnoviaText Gears;
    [SerializeField]
    public ZalnoviaText Gap;
}
