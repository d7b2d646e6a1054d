/*
 * Edits the race strategy of the selected local player car. RefreshContent copies driving style,
 * engine mode, team orders, pit status and tyre choice from the car into fields and sets the
 * matching toggles. The Set handlers change those fields, and ClickConfirm writes them back before
 * returning to the race screen. Team orders are written to the car as soon as they are set, so
 * ClickCancel leaves them changed.
 */
using System;
using UnityEngine;

public class UIStrategyOverlay : ZalnoviaScreenBase
{
	[SerializeField]
	ZalnoviaToggle[] m_drivingStyleToggles;
	[SerializeField]
	ZalnoviaToggle[] m_teamOrderToggles;
	[SerializeField]
	ZalnoviaToggle[] m_pitModeToggles;
	[SerializeField]
	ZalnoviaToggle[] m_tyreToggles;
	[SerializeField]
	GameObject[] m_tyreInfo;

	ETyreType tyreType;
	
	EDrivingStyle drivingStyle;
	EEngineMode engineMode;
	ETeamOrders teamOrders;
	bool pitStatus;
	
	AICar car;
	
	[SerializeField]
	DriverWidget m_driverWidget;
	
	public override void RefreshContent(object payload)
	{
		base.RefreshContent(payload);

		car = RaceManager.GetLocalPlayerCar(RaceManager.SelectedDriver);
		pitStatus = car.DoPitStop;
		drivingStyle = car.CurrentDrivingStyle;
		engineMode = car.CurrentEngineMode;
		// When a pit stop is already scheduled, the toggle shows the tyres queued for that stop
		// rather than the tyres on the car.
		tyreType = car.DoPitStop ? car.NextPitTyres : car.CurrentTyres;
		teamOrders = car.CurrentTeamOrders;
		
		m_driverWidget.m_driverID = RaceManager.SelectedDriver;
		
		// Each group is switched off without callbacks, so the toggles left on last time don't
		// overwrite the values just read from the car.
		toggleTyreOptions(pitStatus);
		
		// Toggle order is fixed by index: Conserve, Neutral, Attack. Any other style throws.
		m_drivingStyleToggles[0].group.SetAllTogglesOff(false);
		switch(drivingStyle)
		{
			case EDrivingStyle.Conserve:
				m_drivingStyleToggles[0].isOn = true;
				break;
			case EDrivingStyle.Neutral:
				m_drivingStyleToggles[1].isOn = true;
				break;
			case EDrivingStyle.Attack:
				m_drivingStyleToggles[2].isOn = true;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		m_teamOrderToggles[0].group.SetAllTogglesOff(false);
		switch(teamOrders)
		{
			case ETeamOrders.Race:
				m_teamOrderToggles[0].isOn = true;
				break;
			case ETeamOrders.AllowPast:
				m_teamOrderToggles[1].isOn = true;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		// Index 1 means a pit stop is set and index 0 means none.
		m_pitModeToggles[0].group.SetAllTogglesOff(false);
		if(pitStatus)
		{
			m_pitModeToggles[1].isOn = true;
		}
		else
		{
			m_pitModeToggles[0].isOn = true;
		}
	}
	
	/// <summary>
	/// One integer is cast to both enums, so each driving style toggle selects the engine mode with
	/// the same numeric value.
	/// </summary>
	public void SetDrivingStyle(int style)
	{
		drivingStyle = (EDrivingStyle)style;
		engineMode = (EEngineMode)style;
	}
	
	public void SetTeamOrders(int order)
	{
		teamOrders = (ETeamOrders)order;
		car.CurrentTeamOrders = teamOrders;
	}
	
	public void SetTyres(int tyres)
	{
		tyreType =  (ETyreType)tyres;
	}
	
	public void SetPitStatus(bool pit)
	{
		pitStatus = pit;
		toggleTyreOptions(pitStatus);
	}
	/// <summary>
	/// Shows or hides the parents of the tyre toggles and the tyre info, then reselects the toggle
	/// for tyreType (soft, hard and wet at indices 0–2). None leaves all of them off.
	/// </summary>
	void toggleTyreOptions(bool enable)
	{	
		m_tyreToggles[0].transform.parent.gameObject.SetActive(enable);
		m_tyreInfo[0].transform.parent.gameObject.SetActive(enable);

		Debug.Log(tyreType + " should now be highlighted");
		
		m_tyreToggles[0].group.SetAllTogglesOff(false);
		switch(tyreType)
		{
			case ETyreType.None:
				break;
			case ETyreType.Soft:
				m_tyreToggles[0].isOn = true;
				break;
			case ETyreType.Hard:
				m_tyreToggles[1].isOn = true;
				break;
			case ETyreType.Wet:
				m_tyreToggles[2].isOn = true;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
	public void ClickConfirm()
	{
		if(car.CurrentDrivingStyle != drivingStyle || car.CurrentEngineMode != engineMode)
		{
			// if we haven't changed then we don't want to override any overheat logic...
			car.CurrentDrivingStyle = drivingStyle;
			car.CurrentEngineMode = engineMode;
		}

        // Pit state is sent on every confirm, together with the car's own aero and gearing, even
        // when pitStatus is false.
        RaceManager.SetPitState(pitStatus, RaceManager.SelectedDriver, tyreType, car.CurrentAerodynamics, car.CurrentGearing);
		EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceScreen);
	}
	
	public void ClickCancel()
	{
		EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceScreen);
	}
}
