/// <summary>
/// Byte driving styles: None at zero, then Conserve, Neutral and Attack.
/// </summary>
public enum EDrivingStyle : byte
{
    None,
    Conserve,
    Neutral,
    Attack
}
