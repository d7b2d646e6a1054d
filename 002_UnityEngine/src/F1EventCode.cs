/// <summary>
/// Game event codes with None at minus one, so TrackSet is zero and ProfileDataChanged is eighteen;
/// a zeroed value means TrackSet, not None.
/// </summary>
public enum F1EventCode
{
    None = -1,
    TrackSet,
    ToggleCamera,
    SetTyres,
    SetAero,
    SetGearing,
    LoadoutChanged,
    RankingsUpdated,
    DriverFinished,
    DriverRetired,
    LapComplete,
    CardsChanged,
    SetTeamOrders,
    SetDrivingStyle,
    SetPitState,
    OpenPitOptions,
    FTUEAdvanced,
    CurrencyChanged,
    SeriesUnlocked,
    ProfileDataChanged
}
