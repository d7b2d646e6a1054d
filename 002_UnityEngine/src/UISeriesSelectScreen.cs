using System.Collections;
using UnityEngine;

public class UISeriesSelectScreen : ZalnoviaScreenBase 
{
	[SerializeField, Header("Series Select")]
	ZalnoviaScrollRect m_scrollRect;
	
	[SerializeField]
	CrateInventory m_crateInventory;
	
    [SerializeField]
    UIPopupSettings m_crateSlotsFullPopup;
	
	RouterSubscription m_ftueSubscription;
	
	public override void OnWillTransitionIn()
	{
		base.OnWillTransitionIn();
		m_ftueSubscription = EventRouter.Global.Subscribe(new EventRouter.Handler2(onFTUEAdvanced), F1EventCode.FTUEAdvanced);
		
		// move to furthest point
		m_scrollRect.Snap(ZalnoviaSaveManager<Save>.Current.m_highestSeriesReached);
	}
	
	public override void OnWillTransitionOut()
	{
		base.OnWillTransitionOut();
		m_ftueSubscription.Dispose();
	}
	
	public override void OnHasTransitionedIn()
	{
		base.OnHasTransitionedIn();
		// is this the crate tutorial?
		if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.NewRace_NextSeries)
		{
			m_scrollRect.AutoScroll(1f);
		}
		// see if we've just unlocked a new series?
		else
		{
			int newSeriesIndex = SeriesList.Instance.NewSeriesUnlocked();
			// Index 0 is never animated. Only a positive index counts as a new unlock.
			if(newSeriesIndex > 0)
			{
				StartCoroutine(UnlockAnim(newSeriesIndex));
			}
		}
	}
	
	IEnumerator UnlockAnim(int unlocked)
	{
		// auto scroll
		m_scrollRect.AutoScroll(unlocked);
		
		// Waits real time so the scroll is not affected by time scale, then lets the content
		// refresh settle for a frame before the unlock sign is shown.
		yield return new WaitForSecondsRealtime(1f);
		
		// The series counts as reached once its unlock is shown, so the same unlock is not shown
		// again on the next visit.
		ZalnoviaSaveManager<Save>.Current.m_highestSeriesReached = unlocked;
		SaveManager.Save();
		
		//refresh the scroller so that the new series becomes unlocked. 
		m_scrollRect.RefreshContent();

        yield return new WaitForEndOfFrame();
        
		//show unlocked sign
		EventRouter.Global.RouteEvent(F1EventCode.SeriesUnlocked, unlocked);
    }
	
	public override void OnBackButton()
	{
		// The back button is ignored while the tutorial runs, so the player cannot leave the
		// scripted flow.
		if(FTUEConfiguration.IsFTUEInProgress())
        {
            return;
        }

        base.OnBackButton();
	}
	
	void onFTUEAdvanced(System.Enum enumvalue, object payload)
	{
		if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.NewRace_Series1)
		{
			m_scrollRect.AutoScroll(0f);
		}
	}
	
	public override void Select(int index, GameObject source = null)
	{
		base.Select(index, source);
		
		SeriesList.Instance.SelectSeries(index);
		
		if(FTUEConfiguration.IsFTUEInProgress())
		{
			// only series one is available during the FTUE
			if(index == 0)
			{
				if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.NewRace_Series1)
				{
					FTUEConfiguration.Next();
				}
				// past the series step of the tutorial, go to matchmaking
				else if(FTUEConfiguration.CurrentFTUEStep() > FTUEStep.NewRace_Series1)
				{
					tryGoToMatchmaking();
				}
			}
		}
		else
		{
			tryGoToMatchmaking();
		}
	}

    private void tryGoToMatchmaking()
    {
        // With 4 crates held, the player is asked first. Yes goes home (to open a crate) and no
        // continues to matchmaking.
        if(m_crateInventory.NumCrates == 4)
		{
            UIYesNoPopup.Show(m_crateSlotsFullPopup, goHome, goToMatchmaking);
		}
		else
		{
			goToMatchmaking();
		}
    }
	
	void goToMatchmaking()
	{
		EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.MatchmakingScreen);
	}

    void goHome()
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.HomeScreen);
    }

}
