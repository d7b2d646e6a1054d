/// <summary>
/// Series indices that keep their own flag count in the save: F1 (0) adds to m_series1Flags and F2
/// (1) to m_series2Flags.
/// </summary>
public static class SeriesLibrary
{
    public enum Factions
    {
        F1,
        F2
    }
}
