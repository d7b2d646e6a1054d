using System.Collections;
using UnityEngine;
using UnityEngine.Profiling;

public class UITrackLoadingScreen : ZalnoviaScreenBase
{
    private const float kTimeToDelayQualifyScreen = 2f;
    
    protected int trackIndex;

	[SerializeField]
	private Animator m_worldMapAnimator;

	[SerializeField]
	private PlayerProfile m_localPlayerProfile;

	[SerializeField]
	private PlayerProfile m_rivalPlayerProfile;

	public override void OnHasTransitionedIn()
	{
		base.OnHasTransitionedIn();

		// The previous race is torn down and unused assets freed before the next track starts
		// loading.
		RaceManager.DestroyInstance();
		Resources.UnloadUnusedAssets();

		// which track? is it the FTUE? is the user still unlocking races
		SeriesRaceData trackSelected = SeriesList.Instance.PickRandomTrack();
		System.Collections.Generic.List<F1TrackData> tracks = F1GameRules.Rules.Tracks;
		trackIndex = tracks.IndexOf(trackSelected.TrackData);

		// FTUE override
		if(F1GameRules.Instance.PlayTrack != null)
		{
			// A track set on the game rules replaces the random pick.
			trackIndex = F1GameRules.Rules.Tracks.IndexOf(F1GameRules.Instance.PlayTrack);
		}

		// ignore index if it's invalid
		if(trackIndex < 0 || trackIndex >= tracks.Count)
		{
			// If the pick is not in the track list, a random track is used so loading can still go
			// on.
			trackIndex = Random.Range(0, tracks.Count);
		}

		// start load for the chosen race
		tracks[trackIndex].StartLoadAsync();

		StartCoroutine(loadCheck());
	}
			
	private IEnumerator loadCheck()
	{
		// Polls each frame until the loaded track has been instantiated and RaceManager exists.
		// The loop has no timeout.
		while(!RaceManager.HasInstance)
		{
			if(F1GameRules.Rules.Tracks[trackIndex].IsLoaded)
			{
				// set once the thread is done
				F1GameRules.Rules.Tracks[trackIndex].Instantiate();
			}
			yield return new WaitForEndOfFrame();
		}
		
		onTrackLoaded();
		
		// start world map animation
		m_worldMapAnimator.ResetTrigger("GBR");
		// Clears the country triggers set on earlier visits so only the new track's one fires.
		// These are the only codes reset here.
		m_worldMapAnimator.ResetTrigger("AUS");
		m_worldMapAnimator.ResetTrigger("MEX");
		m_worldMapAnimator.SetTrigger(F1GameRules.Rules.Tracks[trackIndex].CountryCode);
		
		// wait a bit then move to qualify
		yield return new WaitForSecondsRealtime(kTimeToDelayQualifyScreen);
		
		// are we in the FTUE tutorial?
		if(FTUEConfiguration.IsFTUEInProgress())
		{
			// set up for FTUE
			bool practiceRace = FTUEConfiguration.IsFTUEInPracticeRace();
			if(practiceRace)
			{
				RaceManager.LapCount = FTUEConfiguration.FTUEPracticeRaceLaps;
				// Tutorial practice races use a fixed lap count and no weather.
				RaceManager.m_weatherEnabled = false;
			}
				
			// hide loading modal and show tutorial overlays
			FTUEConfiguration.OnTrackLoaded();
			FTUEConfiguration.Next();
			
			// if we're not a practice race then we start the qualifying now to soak up some 
			// waiting time whilst the user reads part of the tutorial.
			if(!practiceRace && ZalnoviaScreenManager.ABTestingGroup != ScreenResource.ABGroup.B)
			{
				RaceManager.StartQualify();
			}
		}
		else
		{
			// qualify ...
			RaceManager.SetRaceMode(RaceManager.F1RaceMode.Qualifying);
			EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.QualifyingScreen);
            // AB group B does not start qualifying here.
            if (ZalnoviaScreenManager.ABTestingGroup != ScreenResource.ABGroup.B)
            {
                RaceManager.StartQualify(); 
            }
		}
	}
	
	private void onTrackLoaded()
	{
		EventRouter.Global.RouteEvent(F1EventCode.TrackSet);
		
		// TrackData is set before Setup and before the info overlay, since both read it.
		RaceManager.TrackData = F1GameRules.Rules.Tracks[trackIndex];
		
		// player names for time trial
		RaceManager.LocalPlayerName = m_localPlayerProfile.Current.m_username;
		RaceManager.RemotePlayerName = m_rivalPlayerProfile.Current.m_username;
		
		// are we in the FTUE?
		if(FTUEConfiguration.IsFTUEInPracticeRace())
		{
			RaceManager.IsFTUE = true;
		}
		
		RaceManager.Setup();
		OpenOverlay(OverlayNames.TrackInfoOverlay, false);
	}
}
