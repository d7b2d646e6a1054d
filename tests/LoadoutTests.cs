/*
 * Two checks on loadout data. First, a player loadout with a changed driver and engine is saved
 * and then loaded into a fresh instance from the same card inventory. Second, lookups by card and
 * level fall back to the nearest level when the asked-for level is missing.
 */
using UnityEngine;
using Xunit;

public class LoadoutTests : EngineTest
{
    [Fact]
    public void SavedLoadoutLoadsBackTheSameDriversAndComponents()
    {
        Boot();
        TeamLoadout player = Resources.Load<TeamLoadout>("Data/Loadouts/Player");
        CardInventory cards = Resources.Load<CardInventory>("Data/CardInventory");
        cards.AddCards("dr-vale", 1);
        player.Driver1 = cards.GetUpgradedDriver("dr-vale");
        player.Car.m_engine = cards.GetUpgradedComponent("en-epic");
        player.Save();

        TeamLoadout loaded = ScriptableObject.CreateInstance<TeamLoadout>();
        loaded.Load(cards);

        // Every slot is compared, changed or not, so the unchanged slots must also survive the
        // save and load.
        Assert.Equal("dr-vale", loaded.Driver1.Guid);
        Assert.Equal(player.Driver2.Guid, loaded.Driver2.Guid);
        Assert.Equal("en-epic", loaded.Car.m_engine.Guid);
        Assert.Equal(player.Car.m_frontWing.Guid, loaded.Car.m_frontWing.Guid);
        Assert.Equal(player.Car.m_gearbox.Guid, loaded.Car.m_gearbox.Guid);
    }

    [Fact]
    public void LookupsForAMissingLevelGiveTheNearestAndSaySo()
    {
        CarComponentList wings = Resources.Load<CarComponentList>("Data/Tables/FrontWings");
        Drivers drivers = Resources.Load<Drivers>("Data/Tables/Drivers");

        CarComponent exact = wings.GetComponent("fw-common", 2, out bool exactFound);
        CarComponent nearest = wings.GetComponent("fw-common", 7, out bool nearestFound);

        Assert.True(exactFound);
        Assert.False(nearestFound);
        // fw-common has no level 7, so the lookup returns the level 2 entry and reports false. It
        // is the very object the exact lookup returned.
        Assert.Equal(2, nearest.Level);
        Assert.Same(exact, nearest);
        Assert.Equal(1, drivers.GetDriver("dr-vale", 0, 0).Level);
        Assert.Null(wings.GetComponent("no-such-card", 1, out _));
    }
}
