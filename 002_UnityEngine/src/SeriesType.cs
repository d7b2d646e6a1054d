/// <summary>
/// Two byte series kinds, with Standard at zero as the default value.
/// </summary>
public enum SeriesType : byte
{
    Standard,
    FTUE
}
