using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests : EngineTest
{
    /// <summary>
    /// The track tester's race past the tutorial in the given series, its result forced through the
    /// cars' debug ranks, then finished as the race screen is told it is.
    /// </summary>
    static void FinishRace(Team winner, int series, Action<Save> edit)
    {
        CrateTests.BootHome(edit);
        EngineLoop.Reset();
        Assert.True(Host.Boot("TrackTester"));
        SeriesList.Instance.SelectSeries(series);
        int rank = 0;
        for (int i = 0; i < RaceManager.Track.NumCars; i++)
        {
            AICar car = RaceManager.Track.GetCar(i);
            if (car.Team == winner)
            {
                car.DebugForceRaceRank = ++rank;
            }
        }
        Host.Execute("wait 1.5");
        EventRouter.Global.RouteEvent(MultiplayerEventCode.RaceFinished);
        Host.Execute("wait 2.5");
        Assert.IsType<UIRaceFinishedScreen>(CurrentScreen);
        Host.Execute("tap ContinueButton");
        Assert.IsType<UIRaceWinningsScreen>(CurrentScreen);
    }

    [Fact]
    public void AWonRacePaysTheWagerTwiceFlagsPointsAndACrateOnce()
    {
        FinishRace(Team.Player, 0, save => { });
        Save save = SaveManager.Current;
        int points = RaceManager.Track.GetTeam(Team.Player).m_score;

        // Back from the position screen enters the winnings again without paying again.
        Host.Execute("tap ContinueButton");
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.Back);
        Assert.IsType<UIRaceWinningsScreen>(CurrentScreen);
        Assert.Equal(200, save.SoftCurrency);
        Assert.Equal(10, save.m_series1Flags);
        Assert.Equal(points, save.m_raceCrateProgress);
        Assert.Equal(CrateType.Standard, save.m_crateSlots[0].m_crateType);
        Assert.Null(save.m_crateSlots[1]);
        Assert.Equal(200, save.m_leaderboard.Single(e => e.m_isPlayer).m_gold);

        Host.Execute("tap ContinueButton");
        Host.Execute("tap ContinueButton");
        Assert.IsType<UIHomeScreen>(CurrentScreen);
    }

    [Fact]
    public void ALostRaceTakesTheFlagsOfTheSeriesRacedAndPaysNothing()
    {
        FinishRace(Team.Opponent, 1, save => save.m_series2Flags = 20);
        Save save = SaveManager.Current;

        Assert.Equal(0, save.SoftCurrency);
        Assert.Equal(0, save.m_series1Flags);
        Assert.Equal(12, save.m_series2Flags);
        Assert.Null(save.m_crateSlots[0]);
    }

    [Fact]
    public void TheLeaderboardScreenListsTheDivisionWithThePlayerAndAllThirteenDivisions()
    {
        CrateTests.BootHome(save => { });

        // The player's entry was made under the default name; the row shows the name given since.
        foreach (string line in new[] { "tap ProfileButton", "type NameInput Robin", "tap CloseButton", "tap LeaderboardButton" })
        {
            Host.Execute(line);
        }
        Transform rows = CurrentScreen.transform.Find("LeagueList/Content");
        Assert.Equal(100, rows.childCount);
        Assert.Contains(rows.Cast<Transform>(), row => row.Find("NameText").GetComponent<ZalnoviaText>().text == "Robin");
        Host.Execute("tap ViewDivisionsButton");
        Transform divisions = CurrentScreen.transform.Find("DivisionsList/Content");
        Assert.Equal("Legend", divisions.GetChild(0).Find("DivisionText").GetComponent<ZalnoviaText>().text);
        Assert.Equal("Beginner", divisions.GetChild(12).Find("DivisionText").GetComponent<ZalnoviaText>().text);
    }

    /// <summary>
    /// A division that ended an hour ago after 20 hours, the player's gold set; its end is seen
    /// from the leaderboard screen's results button and completed on continue.
    /// </summary>
    static void EndDivision(int division, int gold, Action<Divisions> edit)
    {
        CrateTests.BootHome(save =>
        {
            save.m_currentDivision = division;
            save.m_divisionEndTime = DateTime.Now.AddHours(-1);
            save.m_divisionStartTime = save.m_divisionEndTime.AddHours(-20);
            save.m_leaderboard.Single(e => e.m_isPlayer).m_gold = gold;
        });
        edit(Resources.Load<Divisions>("Data/Tables/Divisions"));
        Host.Execute("tap LeaderboardButton");
        Host.Execute("tap ViewResultsButton");
        Assert.IsType<UIDivisionEndedScreen>(CurrentScreen);
        Host.Execute("tap ContinueButton");
        Assert.IsType<UIHomeScreen>(CurrentScreen);
        Assert.True(ZalnoviaSaveManager<Save>.LoadlLocal(SaveManager.k_saveName));
        Assert.Equal(100, SaveManager.Current.m_leaderboard.Count);
        Assert.True(SaveManager.Current.m_divisionEndTime > DateTime.Now.AddDays(6));
    }

    [Fact]
    public void APromotionGrantsTheEndedDivisionsReward()
    {
        // After 20 hours the six rivals at the top hold 140,000 gold or more, the next 120,000: 7th.
        // Beginner rewards 10 places, ProspectI here only 5, so the crate comes from the ended division.
        EndDivision(0, 130000, divisions => divisions.dataArray[1].Rewardslots = 5);

        Assert.Equal((int)Division.ProspectI, SaveManager.Current.m_currentDivision);
        Assert.Equal(CrateType.Standard, SaveManager.Current.m_crateSlots[0].m_crateType);
    }

    [Fact]
    public void ARelegationAtTheBottomGrantsNothing()
    {
        EndDivision((int)Division.ProspectIII, 0, divisions => { });

        Assert.Equal((int)Division.ProspectII, SaveManager.Current.m_currentDivision);
        Assert.Null(SaveManager.Current.m_crateSlots[0]);
    }
}
