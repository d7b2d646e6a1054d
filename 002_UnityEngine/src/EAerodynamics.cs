/// <summary>
/// Byte aero choices: None at zero, five track categories, then Manual at six.
/// </summary>
public enum EAerodynamics : byte
{
    None,
    TightCorners,
    Corners,
    Neutral,
    Straights,
    LongStraights,
    Manual
}
