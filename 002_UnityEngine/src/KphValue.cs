/*
 * Serializable set of four floats, one each for 100, 200, 300 and 400 kph.
 */
using System;

[Serializable]
public struct KphValue
{
    public float Kph_100;
    public float Kph_200;
    public float Kph_300;
    public float Kph_400;
}
