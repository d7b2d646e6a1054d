/// <summary>
/// Seven back-action kinds, with None at zero as the default value.
/// </summary>
public enum BackActionType
{
    None,
    Default,
    PreviousScreen,
    Close,
    GoToScreen,
    OpenPopup,
    RaycastSendBack
}
