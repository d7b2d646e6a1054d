using UnityEngine;

/// <summary>
/// A team's two drivers and car. The player's loadout is kept in the save as guids; the owned
/// level of each card picks its row in the CardLibrary.
/// </summary>
[CreateAssetMenu(menuName = "F1/Prototype/Team Loadout")]
public class TeamLoadout : ScriptableObject
{
    public DriversData Driver1;
    public DriversData Driver2;
    public CarLoadout Car;

    public void Save()
    {
        var save = SaveManager.Current;
        save.m_driver1Guid = Driver1.Guid;
        save.m_driver2Guid = Driver2.Guid;
        save.m_frontWing1Guid = Car.m_frontWing.Guid;
        save.m_rearWing1Guid = Car.m_rearWing.Guid;
        save.m_suspension1Guid = Car.m_suspension.Guid;
        save.m_brake1Guid = Car.m_brakes.Guid;
        save.m_engine1Guid = Car.m_engine.Guid;
        save.m_gearbox1Guid = Car.m_gearbox.Guid;
        SaveManager.Save();
    }

    /// <summary>
    /// Reads the saved guids back at their owned levels. A save with no loadout yet takes the
    /// library's defaults.
    /// </summary>
    public void Load(CardInventory cards)
    {
        var save = SaveManager.Current;
        var guids = string.IsNullOrEmpty(save.m_driver1Guid) ? CardLibrary.Instance.GetDefaults() : new string[] {
            save.m_frontWing1Guid, save.m_rearWing1Guid, save.m_suspension1Guid, save.m_brake1Guid,
            save.m_engine1Guid, save.m_gearbox1Guid, save.m_driver1Guid, save.m_driver2Guid };

        Car = new CarLoadout {
            m_frontWing = cards.GetUpgradedComponent(guids[0]),
            m_rearWing = cards.GetUpgradedComponent(guids[1]),
            m_suspension = cards.GetUpgradedComponent(guids[2]),
            m_brakes = cards.GetUpgradedComponent(guids[3]),
            m_engine = cards.GetUpgradedComponent(guids[4]),
            m_gearbox = cards.GetUpgradedComponent(guids[5])
        };
        Driver1 = cards.GetUpgradedDriver(guids[6]);
        Driver2 = cards.GetUpgradedDriver(guids[7]);
    }
}
