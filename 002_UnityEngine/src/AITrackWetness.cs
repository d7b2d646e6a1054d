/// <summary>
/// Three byte-sized track wetness levels, from Dry at zero to Wet at two.
/// </summary>
public enum AITrackWetness : byte
{
    Dry,
    Damp,
    Wet
}
