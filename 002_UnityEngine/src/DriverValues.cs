/*
 * Serializable group of five float values holding driver behaviour scales and thresholds.
 */
using System;

[Serializable]
public struct DriverValues
{
    public float BrakingThreshold;
    public float CorneringSpeedScale;
    public float OvertakingSpeedDelta;
    public float SmoothnessTyreWearScale;
    public float BlockingScale;
}
