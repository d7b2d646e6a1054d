/// <summary>
/// Eleven byte feedback identifiers, LowFuel at zero, with the six breakdown entries last.
/// </summary>
public enum EFeedbackId : byte
{
    LowFuel,
    RainWarning,
    TooMuchFuel,
    SafetyCarOut,
    LowTyres,
    BreakdownRearWing,
    BreakdownFrontWing,
    BreakdownSuspension,
    BreakdownBrakes,
    BreakdownEngine,
    BreakdownGearbox
}
