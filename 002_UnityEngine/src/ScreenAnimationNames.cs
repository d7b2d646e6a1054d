/// <summary>
/// Five screen animation choices, with None at zero and Custom as the last entry.
/// </summary>
public enum ScreenAnimationNames
{
    None,
    Default,
    TopBar,
    BottomBar,
    Custom
}
