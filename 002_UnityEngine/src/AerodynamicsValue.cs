/*
 * Serializable group of five floats, one for each track category from tight corners to long
 * straights.
 */
using System;

[Serializable]
public struct AerodynamicsValue
{
    public float TightCorners;
    public float Corners;
    public float Neutral;
    public float Straights;
    public float LongStraights;
}
