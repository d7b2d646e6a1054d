/// <summary>
/// Thirteen button action kinds, with None at zero and Custom as the last entry.
/// </summary>
public enum ButtonActionType
{
    None,
    GoToScreen,
    OpenPopup,
    OnBackButton,
    Close,
    Confirm,
    Cancel,
    Prev,
    Next,
    ToggleExpanded,
    ToggleSelected,
    QuitApp,
    Custom
}
