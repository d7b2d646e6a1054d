/// <summary>
/// None is -1, so GoToScreen is 0.
/// </summary>
public enum ZalnoviaUIEventCode
{
    None = -1,
    GoToScreen,
    OpenPopup,
    ClosePopup,
    Back,
    RaycastAndBack,
    ScreenOpened,
    CloseUnusedOverlays,
    OpenOverlay,
    CloseOverlay,
    Prewarm,
    FindUITag,
    RefreshContent
}
