/// <summary>
/// Disables the back button while the tutorial is in progress. Selecting a mode advances the
/// tutorial at step NewRace_1v1 and otherwise opens the series screen.
/// </summary>
public class UIGameModeSelectScreen : ZalnoviaScreenBase
{
    public override void OnBackButton()
    {
        if (FTUEConfiguration.IsFTUEInProgress())
        {
            return;
        }

        base.OnBackButton();
    }

    public override void Select(int index, UnityEngine.GameObject source = null)
    {
        base.Select(index, source);

        if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.NewRace_1v1)
        {
            FTUEConfiguration.Next();
        }
        else
        {
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.SeriesScreen);
        }
    }
}
