/// <summary>
/// Byte tyre compounds, None at zero and Soft through Wet as one to five; the network code sends
/// them as a 32-bit int.
/// </summary>
public enum ETyreType : byte
{
    None,
    Soft,
    Medium,
    Hard,
    Intermediate,
    Wet
}
