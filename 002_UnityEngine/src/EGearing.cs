/// <summary>
/// Byte gearing choices: None at zero, three presets, then Manual at four.
/// </summary>
public enum EGearing : byte
{
    None,
    Acceleration,
    Neutral,
    TopSpeed,
    Manual
}
