/// <summary>
/// Multiplayer event codes with None at minus one, so PlayerJoined is zero and AcceptDriverFeedback
/// is twenty-one; a zeroed value means PlayerJoined, not None.
/// </summary>
public enum MultiplayerEventCode
{
    None = -1,
    PlayerJoined,
    PlayerLeft,
    LapTimesSet,
    LocalPlayerCreated,
    RemoteStartRace,
    SafetyCar,
    TimeOut,
    ExceededReconnectionAttempts,
    RaceFinished,
    SetDrivingStyle,
    SetTires,
    TyresOrPitUpdated,
    SwitchDriver,
    ShowRaceCountdown,
    RaceStarted,
    ResultsFinished,
    ShowCommentary,
    ShowDriverFeedback,
    HideCommentaryAndFeedback,
    HideDriverFeedback,
    IgnoreDriverFeedback,
    AcceptDriverFeedback
}
