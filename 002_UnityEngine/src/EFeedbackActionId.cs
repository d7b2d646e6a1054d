/// <summary>
/// Four byte action identifiers starting with SlowDown at zero, with no None value.
/// </summary>
public enum EFeedbackActionId : byte
{
    SlowDown,
    SpeedUp,
    PitStop,
    PitStopWet
}
