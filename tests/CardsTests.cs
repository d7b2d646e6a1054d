/*
 * Drives the cards screen through taps: an upgrade that spends coins and cards, upgrades refused
 * for too few of either, and a driver swap that outlasts a restart. OpenCardsScreen writes the
 * ended tutorial and the coins to disk and boots again, so the home screen opens. It then adds the
 * cards to the inventory asset and taps into the cards screen. TapCard taps one card in a list and
 * returns the first open popup, which the tests then act on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CardsTests : EngineTest
{
    static CardInventory Cards
    {
        get { return Resources.Load<CardInventory>("Data/CardInventory"); }
    }

    /// <summary>
    /// Starts past the tutorial with the coins and cards given, then opens the cards screen.
    /// </summary>
    static void OpenCardsScreen(int coins, params (string guid, int count)[] cards)
    {
        Boot();
        SaveManager.Current.m_ftueStep = (int)FTUEStep.Ended;
        SaveManager.Current.SoftCurrency = coins;
        SaveManager.Save();
        // The second Boot reads the edited save, so the home screen opens instead of the tutorial.
        Boot();
        foreach ((string guid, int count) in cards)
        {
            Cards.AddCards(guid, count);
        }
        Host.Execute("tap CardsButton");
    }

    /// <summary>
    /// Taps the card at that place in a list of the cards screen.
    /// </summary>
    static ZalnoviaScreenBase TapCard(string list, int index)
    {
        CurrentScreen.transform.Find(list).GetChild(index).GetComponent<UILootCard>().TapInventoryItem();
        return ZalnoviaScreenManager.OpenPopups.First();
    }

    [Fact]
    public void UpgradeSpendsCoinsAndCardsAndRaisesTheLevel()
    {
        // From 150 coins and 5 cards, the level 1 to 2 upgrade leaves 50 coins and 1 card, so it
        // costs 100 coins and 4 cards.
        OpenCardsScreen(150, ("en-common", 5));

        TapCard("CarScrollView/EngineList", 1);
        Host.Execute("tap UpgradeButtonSelected");

        Assert.Equal(2, Cards.GetLevel("en-common"));
        Assert.Equal(1, Cards.GetCards("en-common"));
        Assert.Equal(50, SaveManager.Current.SoftCurrency);
    }

    [Fact]
    public void TooFewCoinsOrCardsRefuseTheUpgrade()
    {
        // 50 coins fall short of the 100 the engine upgrade costs. The suspension card's 3 cards
        // are one short of 4.
        OpenCardsScreen(50, ("en-common", 5), ("su-common", 3));

        ZalnoviaScreenBase popup = TapCard("CarScrollView/EngineList", 1);
        Assert.False(popup.transform.Find("ComparisonView/UpgradeButtonSelected").GetComponent<UIButtonSpawner>().Button.interactable);
        Host.Execute("tap UpgradeButtonSelected");
        Assert.Equal(1, Cards.GetLevel("en-common"));
        Assert.Equal(5, Cards.GetCards("en-common"));
        Assert.Equal(50, SaveManager.Current.SoftCurrency);

        // The popup returned by the first tap is checked again, so it must now show the suspension
        // card. With too few cards its button is hidden and the tip gives the shortfall.
        TapCard("CarScrollView/SuspensionList", 1);
        Assert.False(popup.transform.Find("ComparisonView/UpgradeButtonSelected").gameObject.activeSelf);
        Assert.Equal("1 cards to upgrade", popup.transform.Find("ComparisonView/UpgradeTipSelected").GetComponent<ZalnoviaText>().text);
    }

    [Fact]
    public void ReplacedDriverStaysInTheTeamAfterARestart()
    {
        OpenCardsScreen(0, ("dr-vale", 1));
        string driver2 = SaveManager.Current.m_driver2Guid;

        Host.Execute("tap DriversTab");
        TapCard("DriverScrollView/DriverList", 4);
        Host.Execute("tap ReplaceButton");
        // No explicit save comes first, so the swap made by the replace tap must already be on
        // disk to survive this restart.
        Boot();

        // The loadout the race's cars read.
        TeamLoadout team = SeriesList.Instance.GetTeamLoadout(Team.Player);
        Assert.Equal("dr-vale", team.Driver1.Guid);
        Assert.Equal(driver2, team.Driver2.Guid);
    }
}
