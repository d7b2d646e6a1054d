/// <summary>
/// Byte engine modes: None at zero, then Low, Neutral and Overtake.
/// </summary>
public enum EEngineMode : byte
{
    None,
    Low,
    Neutral,
    Overtake
}
