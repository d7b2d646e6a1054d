/*
 * Collects tyre, aero and gearing choices for one local driver, picked by an int payload, and
 * either sends that driver to the pit or cancels a stop. On transition in, it subscribes to the
 * three setting events and to race end. It then shows only the pit-stop or the cancel button,
 * depending on whether the driver's car already has a stop pending. SendToPit passes the collected
 * choices, CancelPitStop passes the car's current settings, and both return to the race screen.
 */
using System;
using UnityEngine;
using TagSystem;

/// <summary>
/// The screen after the selecting the driver when starting a race.
/// This screen allows the player to edit the tyres, aero and gearing
/// before starting the race.
/// </summary>
public class UIChangeEngineeringScreen : ZalnoviaScreenBase
{
	private int m_driver;
    private ETyreType m_tyres;
    private EAerodynamics m_aero;
    private EGearing m_gearing;

	[SerializeField]
	private ZalnoviaButton m_pitStopBtn;

	[SerializeField]
	private ZalnoviaButton m_cancelPitStopBtn;

    public override void OnWillTransitionIn()
    {
		base.OnWillTransitionIn();

        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(SetTyres, F1EventCode.SetTyres));
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(SetAero, F1EventCode.SetAero));
        m_eventSubscriptions.Add(EventRouter.Global.Subscribe(SetGearing, F1EventCode.SetGearing));

		// When the race ends while this screen is open, the game moves straight to the race
		// finished screen.
		m_eventSubscriptions.Add(EventRouter.Global.Subscribe(RaceFinished, MultiplayerEventCode.RaceFinished));

		var driverCar = RaceManager.GetLocalPlayerCar (m_driver);
		m_pitStopBtn.gameObject.SetActive (!driverCar.DoPitStop);
		m_cancelPitStopBtn.gameObject.SetActive (driverCar.DoPitStop);
	}

	private void RaceFinished()
	{
		EventRouter.Global.RouteEvent( ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceFinishedScreen);
	}

	public override void RefreshContent(object payload)
    {
		base.RefreshContent(payload);

		// The payload is unboxed as int; any payload of another type throws an
		// InvalidCastException.
		m_driver = (int)payload;
    }

    private void SetTyres(Enum eventCode, object obj)
    {
        // Each handler casts its payload directly, so a payload of the wrong type throws.
        m_tyres = (ETyreType) obj;
    }

    private void SetAero(Enum eventCode, object obj)
    {
        m_aero = (EAerodynamics)obj;
    }

    private void SetGearing(Enum eventCode, object obj)
    {
        m_gearing = (EGearing)obj;
    }

    public void SendToPit()
	{
		// Settings with no event received keep their last value, or the enum's zero value if none
		// has arrived yet.
		RaceManager.SetPitState(true, m_driver, m_tyres, m_aero, m_gearing);

		EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceScreen);
	}

	public void CancelPitStop()
	{
		var driverCar = RaceManager.GetLocalPlayerCar (m_driver);
		RaceManager.SetPitState (false, m_driver, driverCar.CurrentTyres, driverCar.CurrentAerodynamics, driverCar.CurrentGearing);

		EventRouter.Global.RouteEvent (ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceScreen);
	}


}
