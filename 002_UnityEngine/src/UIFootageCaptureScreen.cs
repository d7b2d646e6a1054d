/// <summary>
/// Tapping the background routes a GoToScreen event back to the race screen.
/// </summary>
public class UIFootageCaptureScreen : ZalnoviaScreenBase
{
    public void OnTapBackground()
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceScreen);
    }
}
