/// <summary>
/// Rapid action kinds with explicit values from None at 0 to Custom at 17, so reordering the
/// members leaves each number unchanged.
/// </summary>
public enum RapidActionType
{
    None = 0,
    Primary = 1,
    Secondary = 2,
    Gas = 3,
    Brake = 4,
    Turbo = 5,
    Handbrake = 6,
    GearUp = 7,
    GearDown = 8,
    Left = 9,
    Right = 10,
    Up = 11,
    Down = 12,
    Jump = 13,
    Defend = 14,
    GoToScreen = 15,
    OpenPopup = 16,
    Custom = 17
}
