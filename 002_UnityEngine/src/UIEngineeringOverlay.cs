/*
 * Shows the local player's car setup and four derived stat readouts, and sends setup changes out
 * as events. RefreshContent copies the car's current aerodynamics and gearing factors into the
 * fields and sliders, turns on the toggle for its tyres, then updates the readouts. OnValueChanged
 * reads the sliders back into the fields. SetTyres, SetAerodynamics and SetGearing route an event
 * through EventRouter.Global and refresh the readouts. The readouts take their numbers from the
 * slider values, not from the stored fields.
 */
using UnityEngine;

public class UIEngineeringOverlay : ZalnoviaScreenBase
{
    [SerializeField]
    private ZalnoviaSlider m_gearingSlider;
    [SerializeField]
    private ZalnoviaSlider m_aerodynamicsSlider;
    [SerializeField]
    private ZalnoviaText m_corners;
    [SerializeField]
    private ZalnoviaText m_straights;
    [SerializeField]
    private ZalnoviaText m_acceleration;
    [SerializeField]
    private ZalnoviaText m_topspeed;
    [SerializeField]
    private ZalnoviaToggle[] m_tyreToggles;

    private float m_selectedAerodynamics;
    private float m_selectedGearing;

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);

        var playerCar = RaceManager.GetLocalPlayerCar(RaceManager.SelectedDriver);

        m_selectedAerodynamics = playerCar.CurrentAerodynamicsFactor;
        m_selectedGearing = playerCar.CurrentGearingFactor;

        m_aerodynamicsSlider.value = m_selectedAerodynamics;
        m_gearingSlider.value = m_selectedGearing;

        // Tyres map to toggles by index: Soft 0, Hard 1, Wet 2. None turns off the whole group
        // through the first toggle's group, and any other value throws.
        switch(playerCar.CurrentTyres)
        {
            case ETyreType.None:
                m_tyreToggles[0].group.SetAllTogglesOff();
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
                throw new System.ArgumentOutOfRangeException();
        }

        updateStats();
    }

    public void OnValueChanged()
    {
        m_selectedAerodynamics = m_aerodynamicsSlider.value;
        m_selectedGearing = m_gearingSlider.value;
        updateStats();
    }

    public void SetTyres(int tyres)
    {
        // The int is cast straight to ETyreType, and no field here keeps the tyre choice, so the
        // readouts below do not depend on it.
        EventRouter.Global.RouteEvent(F1EventCode.SetTyres, (ETyreType)tyres);
        updateStats();
    }

    public void SetAerodynamics(float aerodynamics)
    {
        m_selectedAerodynamics = aerodynamics;
        EventRouter.Global.RouteEvent(F1EventCode.SetAero, aerodynamics);
        updateStats();
    }

    public void SetGearing(float gearing)
    {
        m_selectedGearing = gearing;
        EventRouter.Global.RouteEvent(F1EventCode.SetGearing, gearing);
        updateStats();
    }

    void updateStats()
    {
        // Each pair of readouts adds up to one. An aero slider at 0.3 shows corners 0.700 and
        // straights 0.300, and gearing splits acceleration and top speed the same way.
        m_corners.text = (1.0f - m_aerodynamicsSlider.value).ToString("0.000");
        m_straights.text = m_aerodynamicsSlider.value.ToString("0.000");
        m_acceleration.text = (1.0f - m_gearingSlider.value).ToString("0.000");
        m_topspeed.text = m_gearingSlider.value.ToString("0.000");
    }
}
