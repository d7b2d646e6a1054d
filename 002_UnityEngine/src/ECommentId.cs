/// <summary>
/// Byte identifiers for seventeen commentary events, starting with RaceStart at zero; there is no
/// None entry, so zero is a real comment.
/// </summary>
public enum ECommentId : byte
{
    RaceStart,
    Weather_FirstLap_Sunny,
    Weather_FirstLap_RainPredicted,
    Weather_FirstLap_Raining,
    Weather_RainHoldingOff,
    AboutToRain,
    FirstLapOver,
    TwoLapsToGo,
    FinalLap,
    NewBestLap,
    PitStop,
    PitStopWithTyreChange,
    Overtake,
    SafetyCarIn,
    TookDamage,
    CrashedOut,
    OutOfFuel
}
