/*
 * Runs the qualifying setup screen, where the player picks tyres, aerodynamics and gearing for the
 * selected driver before sending them out. RefreshContent loads the driver's car into the fields
 * and sliders. UpdateStats turns the two slider values and the player's team loadout into stat
 * labels. ShowMechanicBars places the stat bars and the track recommendation markers as fractions
 * of their parent widths. During the tutorial the public input handlers advance FTUEConfiguration
 * only on the step they expect, and SendOut hands the chosen setup to RaceManager.Qualify.
 */
using System;
using UnityEngine;

public class UISendDriverOutScreen : ZalnoviaScreenBase
{
	/// <summary>
	/// Index of the driver being set up, read from RaceManager.SelectedDriver in RefreshContent and
	/// used by UpdateStats and SendOut.
	/// </summary>
	int m_driver;
	/// <summary>
	/// Tyre choice submitted by SendOut; it starts as the car's current tyres and then changes only
	/// through SetTyres.
	/// </summary>
	ETyreType m_tyres;
	
	[SerializeField, Header("Send Out Driver Sscreen")]
	ZalnoviaText m_lapsRemaining;
	[SerializeField]
	UIQualifyingDriver m_qualifyingDriver;
	
	[SerializeField]
	GameObject m_mechanicRecommendations;
	
	[SerializeField, Header("Aerodynamics")]
	ZalnoviaSlider m_aerodynamics;
	[SerializeField]
	RectTransform m_aerodynamicsRect;
	[SerializeField]
	RectTransform m_aerodynamicsDriverRect;
	[SerializeField]
	RectTransform m_aerodynamicsRecommendationRect;
	[SerializeField]
	ZalnoviaText m_cornering;
	[SerializeField]
	ZalnoviaText m_straights;
	
	[SerializeField, Header("Gearing")]
	ZalnoviaSlider m_gearing;
	[SerializeField]
	RectTransform m_gearingRect;
	[SerializeField]
	RectTransform m_gearingDriverRect;
	[SerializeField]
	RectTransform m_gearingRecommendationRect;
	[SerializeField]
	ZalnoviaText m_acceleration;
	[SerializeField]
	ZalnoviaText m_topSpeed;
	
	[SerializeField, Header("Tyres")]
	GameObject m_softHighlight;
	[SerializeField]
	ZalnoviaText m_durabilitySoft;
	[SerializeField]
	GameObject m_hardHighlight;
	[SerializeField]
	ZalnoviaText m_durabilityHard;
	[SerializeField]
	GameObject m_wetHighlight;
	[SerializeField]
	ZalnoviaText m_durabilityWet;
	
	[SerializeField, Header("Track Ratings")]
	ZalnoviaText m_numCorners;
	[SerializeField]
	ZalnoviaText m_ratingCorners;
	[SerializeField]
	ZalnoviaText m_pctStraights;
	[SerializeField]
	ZalnoviaText m_ratingStraights;
	[SerializeField]
	ZalnoviaImage m_ratingStraightsBgd;
	[SerializeField]
	ZalnoviaImage m_ratingCornersBgd;
	
	/// <summary>
	/// Taken in OnWillTransitionIn and disposed in OnWillTransitionOut, so the FTUE handler is
	/// registered only while the screen is shown.
	/// </summary>
	RouterSubscription m_ftueSubscription;

	public override void OnWillTransitionIn()
	{
		base.OnWillTransitionIn();
		
		// we need to be notified when the FTUE advances so we can show/hide
		// the dotted bars appropriately.
		m_ftueSubscription = EventRouter.Global.Subscribe(new EventRouter.Handler2(onFTUEAdvanced), F1EventCode.FTUEAdvanced);
		
		if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_Setup)
		{
			FTUEConfiguration.OpenOverlays();
		}
		// Update stats when the screen shows, to ensure sliders are in the right state
		UpdateStats();
	}

	public override void OnWillTransitionOut()
	{
		base.OnWillTransitionOut();
		m_ftueSubscription.Dispose();
	}

	/// <summary>
	/// The event's value and payload are ignored; any FTUE advance just redraws the bars.
	/// </summary>
	void onFTUEAdvanced(System.Enum enumvalue, object payload)
	{
		ShowMechanicBars();
	}
	
	public override void RefreshContent(object payload)
	{
		base.RefreshContent(payload);

		// Update driver name and predicted grid position
		m_lapsRemaining.text = RaceManager.RemainingQualifyLaps.ToString();
		m_driver = RaceManager.SelectedDriver;
		
		m_qualifyingDriver.m_driverIndex = m_driver;
		AICar car = RaceManager.GetLocalPlayerCar(m_driver);
		m_qualifyingDriver.Show(car);
		
		// The sliders start from the car's current factors, so the stats and SendOut use the
		// existing setup until the player moves a slider.
		m_aerodynamics.value = car.CurrentAerodynamicsFactor;
		m_gearing.value = car.CurrentGearingFactor;
		
		m_tyres = car.CurrentTyres;
		// Durability labels are filled for all three compounds whatever tyre is chosen; only the
		// highlight depends on m_tyres.
		UpdateTyresState(car);
		
		// Until the tutorial is past the send-out step no tyre is highlighted, even though m_tyres
		// already holds the car's tyres.
		if(FTUEConfiguration.CurrentFTUEStep() > FTUEStep.Qualify_SendOut)
		{
			UpdateTyreButtonStates();
		}
		else
		{
			m_softHighlight.SetActive(false);
			m_hardHighlight.SetActive(false);
			m_wetHighlight.SetActive(false);		
		}

	}
	
	void UpdateTyreButtonStates()
	{
		m_softHighlight.SetActive(m_tyres == ETyreType.Soft);
		m_hardHighlight.SetActive(m_tyres == ETyreType.Hard);
		m_wetHighlight.SetActive(m_tyres == ETyreType.Wet);
	}
	
	/// <summary>
	/// Fills the three durability labels by converting each compound's range in meters into whole
	/// laps of this car's track.
	/// </summary>
	void UpdateTyresState(AICar car)
	{
		float distance = car.Track.TrackDistance;
		// Overtake mode wears tyres fastest, so it gives the short end of the lap range. Low
		// gives the long end.
		float softOvertakeMeters = car.GetTyreRangeMeters(ETyreType.Soft, EEngineMode.Overtake);
		float softLowestPerfMeters = car.GetTyreRangeMeters(ETyreType.Soft, EEngineMode.Low);
		
		float hardOvertakeMeters = car.GetTyreRangeMeters(ETyreType.Hard, EEngineMode.Overtake);
		float hardLowestPerfMeters = car.GetTyreRangeMeters(ETyreType.Hard, EEngineMode.Low);
		
		float wetOvertakeMeters = car.GetTyreRangeMeters(ETyreType.Wet, EEngineMode.Overtake);
		float wetLowestPerfMeters = car.GetTyreRangeMeters(ETyreType.Wet, EEngineMode.Low);
		
		ShowTyeRange(m_durabilitySoft, softLowestPerfMeters, softOvertakeMeters, distance);
		ShowTyeRange(m_durabilityHard, hardLowestPerfMeters, hardOvertakeMeters, distance);
		ShowTyeRange(m_durabilityWet, wetLowestPerfMeters, wetOvertakeMeters, distance);
	}
	
	void ShowTyeRange(ZalnoviaText zalnoviaText, float low, float overtake, float trackDistance)
	{
		// Laps are floored, so a partial lap is not counted. With a 5000 m lap, 12000 m in
		// overtake mode and 21000 m in low mode, the label reads "2-4 LAPS".
		zalnoviaText.text = string.Format("{0}-{1} LAPS", Mathf.Floor(overtake / trackDistance), Mathf.Floor(low / trackDistance));		
	}

	/// <summary>
	/// Shared array of six 1f values passed to every loadout stat query in this class.
	/// </summary>
	static float[] reliability = new float[] { 1f, 1f, 1f, 1f, 1f, 1f };

	/// <summary>
	/// Recomputes the four stat labels from the current slider positions and m_driver, then redraws
	/// the mechanic bars.
	/// </summary>
	public void UpdateStats()
	{
		TeamLoadout teamLoadout = SeriesList.Instance.GetTeamLoadout(Team.Player);
		string cornering, straights, accel, speed;

		GetCarPowerUIStrings(teamLoadout, m_driver, m_aerodynamics.value, m_gearing.value, out cornering, out straights, out accel, out speed);
		
		m_cornering.text = cornering;
		m_straights.text = straights;
		m_acceleration.text = accel;
		m_topSpeed.text = speed;
		
		ShowMechanicBars();
	}
	
	/// <summary>
	/// Each slider splits a pair of stats. The left stat is scaled by 0.75 - 0.5v and the right
	/// stat by 0.25 + 0.5v, so the two multipliers always sum to 1. Aero 0 gives cornering 0.75 and
	/// straights 0.25, aero 1 gives 0.25 and 0.75, and 0.5 gives 0.5 to each. Results are rounded
	/// to whole numbers.
	/// </summary>
	public static void GetCarPowerUIStrings(TeamLoadout teamLoadout, int driverIndex, float aero, float gears, out string cornering,
		out string straights, out string accel, out string speed)
	{
        var loadout = teamLoadout.Car;

        cornering = (loadout.MedSpeedCorners(reliability) * (0.75f - aero * 0.5f)).ToString("0");
		straights = (loadout.HighSpeedCorners(reliability) * (0.25f + aero * 0.5f)).ToString("0");
        accel = (loadout.Acceleration(reliability) * (0.75f - gears * 0.5f)).ToString("0");
		speed = (loadout.TopSpeed(reliability) * (0.25f + gears * 0.5f)).ToString("0");
	}
	
	/// <summary>
	/// Places the aerodynamics and gearing bars from the raw team stats without using the sliders,
	/// and places each recommendation marker from the current track's layout.
	/// </summary>
	void ShowMechanicBars()
	{
		TeamLoadout teamLoadout = SeriesList.Instance.GetTeamLoadout(Team.Player);
        var loadout = teamLoadout.Car;
		CarComponentValues rules = F1GameRules.Rules.CarComponents;
		
		// find linear value for each stat
		float cornering = loadout.MedSpeedCorners(reliability);
		float straights = loadout.HighSpeedCorners(reliability);
		float accel = loadout.Acceleration(reliability);
		float speed = loadout.TopSpeed(reliability);		

		// Each stat is scaled against the top of its input range in the game rules and lands
		// between 0 and 0.5, so the left and right parts together never exceed the full bar width.
		cornering = GetInRange(cornering, 0f, rules.MediumSpeedCorner.Input.y);
		straights = GetInRange(straights, 0f, rules.HighSpeedCorner.Input.y);
		accel = GetInRange(accel, 0f, rules.Acceleration.Input.y);
		speed = GetInRange(speed, 0f, rules.TopSpeed.Input.y);		
		
		// calc track rating for straights and corners
		float numCorners = 1f - (Mathf.Clamp((float)RaceManager.TrackData.NumberOfCorners, 7.5f, 12f) - 7.5f) / 4.5f;
		// Full-throttle time is clamped to 45–65 and scaled to 0–1, so 55 gives 0.5 and puts the
		// gearing marker mid-bar.
		float numStraights = (Mathf.Clamp((float)RaceManager.TrackData.TimeAtFullThrottle, 45f, 65f) - 45f) / 20f;

		SetSliderWidths(m_aerodynamicsRect, cornering, straights);
		SetSliderWidths(m_aerodynamicsDriverRect, cornering, straights);
		SetRecommendation(m_aerodynamicsRecommendationRect, numCorners);
		
		SetSliderWidths(m_gearingRect, accel, speed);
		SetSliderWidths(m_gearingDriverRect, accel, speed);
		SetRecommendation(m_gearingRecommendationRect, numStraights);		
	}
	
	/// <summary>
	/// Maps value from [min, max] onto [0, 0.5]. InverseLerp clamps, so values outside the range
	/// end at 0 or 0.5. With max 200, a value of 100 gives 0.25.
	/// </summary>
	float GetInRange(float value, float min, float max)
	{
		return Mathf.Lerp(0f, 0.5f, Mathf.InverseLerp(min, max, value));
	}
	
	/// <summary>
	/// The bar's size is the sum of both stats as a fraction of the parent's width, and the bar
	/// shifts toward the larger stat. For left 0.25 and right 0.5, width = 0.5 + 0.25·0.5 = 0.625,
	/// so x becomes 0.125 of the parent width and the size 0.75 of it. Equal stats keep x at 0.
	/// </summary>
	float SetSliderWidths(RectTransform slider, float leftValue, float rightValue)
	{
		RectTransform parent = slider.parent.GetComponent<RectTransform>();
		float barWidth = parent.rect.width;
		
		float width = (0.5f + (rightValue - leftValue) * 0.5f);
		float snap = (leftValue + rightValue);
		
		Vector2 position = slider.anchoredPosition;
		position.x = (width - 0.5f) * barWidth;
		slider.anchoredPosition = position;
				
		// allow unity to take care of the sizing whilst honouring the anchor settings (set in the prefab)
		slider.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, snap * barWidth);
		
		return snap * barWidth;
	}
	
	/// <summary>
	/// Sets the marker's anchored x to the given fraction of the parent's width: 0 leaves it at its
	/// anchor and 1 moves it one full parent width.
	/// </summary>
	void SetRecommendation(RectTransform rectTransform, float position)
	{
		RectTransform parent = rectTransform.parent.GetComponent<RectTransform>();
		float barWidth = parent.rect.width;
		
		Vector2 anchorPosition = rectTransform.anchoredPosition;
		anchorPosition.x = position * barWidth;
		rectTransform.anchoredPosition = anchorPosition;
	}
		
	/// <summary>
	/// Receives the tyre type as an integer. On the tutorial's tyre step, any compound other than
	/// soft is ignored and m_tyres stays unchanged. Picking soft advances the tutorial and is then
	/// applied like any other choice.
	/// </summary>
	public void SetTyres(int tyres)
	{
		// tutorial - wait for tyres to be chosen
		if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_PickTyres)
		{
			if((ETyreType)tyres != ETyreType.Soft)
				return;
			
			FTUEConfiguration.Next();
		}
		
		m_tyres = (ETyreType)tyres;
		UpdateTyreButtonStates();
	}
	
	/// <summary>
	/// Releasing the slider does something here only when the tutorial is waiting on the aero step.
	/// </summary>
	public void ReleaseAeroSlider()
	{
		// tutorial - wait for aero setting
		if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_Aerodynamics)
		{
			FTUEConfiguration.Next();
		}
	}
	
	/// <summary>
	/// Same as the aero handler, but for the gearing step.
	/// </summary>
	public void ReleaseGearingSlider()
	{
		// tutorial - wait for gearing setting
		if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_Gearing)
		{
			FTUEConfiguration.Next();
		}
	}
	
	/// <summary>
	/// On the tutorial's send-out step, qualifying is started first unless the player is in test
	/// group B. The driver is then submitted with manual aero and gearing taken straight from the
	/// sliders.
	/// </summary>
	public void SendOut()
	{
		// tutorial - pressed send out
		if(FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Qualify_SendOut && ZalnoviaScreenManager.ABTestingGroup != ScreenResource.ABGroup.B)
		{
			RaceManager.StartQualify();
		}
		
		RaceManager.Qualify(m_driver, m_tyres, EAerodynamics.Manual, m_aerodynamics.value, EGearing.Manual, m_gearing.value);
		
		// Until the tutorial reaches the standings step, it drives the flow, so this screen
		// does not navigate itself.
		if(FTUEConfiguration.CurrentFTUEStep() < FTUEStep.Qualify_Standings)
		{
			FTUEConfiguration.Next();	
		}
		else
		{
			EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.QualifyingScreen);
		}
	}
	
	public void ClickCancel()
	{
		// Cancel is blocked until the tutorial reaches the standings step.
		if(FTUEConfiguration.CurrentFTUEStep() < FTUEStep.Qualify_Standings)
			return;
		
		EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.QualifyingScreen);
	}
}
