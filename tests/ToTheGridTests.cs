using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// From the home screen's race button through a game mode, a series, matchmaking, track loading,
/// qualifying (group A or B) and the countdown to the start of the race.
/// </summary>
public class ToTheGridTests : EngineTest
{
    // Each car's best qualifying lap as the last qualifying lap left it (MaxValue: no lap).
    readonly Dictionary<AICar, float> m_best = new Dictionary<AICar, float>();
    // The cars by race rank when the race started.
    List<AICar> m_grid;

    static IEnumerable<AICar> Cars()
    {
        return Enumerable.Range(0, RaceManager.Track.NumCars).Select(RaceManager.Track.GetCar).Where(c => c.Type != ECarType.SafetyCar);
    }

    void OnQualifyingLap(float time, int driverIndex, int rank)
    {
        foreach (AICar car in Cars())
        {
            m_best[car] = car.DidQualify ? car.BestQualifyingLapTime : float.MaxValue;
        }
    }

    void OnRaceStarted()
    {
        m_grid = Cars().OrderBy(c => c.RaceRank).ToList();
    }

    /// <summary>
    /// Taps from home to the qualifying screen of the first series, qualifies as the action does,
    /// and runs the countdown; then checks the race runs on a grid in qualifying order and the
    /// wager was taken once.
    /// </summary>
    void RaceFromHome(ScreenResource.ABGroup group, System.Action qualify)
    {
        CrateTests.BootHome(save => { });
        ZalnoviaScreenManager.ABTestingGroup = group;
        int coins = SaveManager.Current.SoftCurrency;
        RaceManager.QualifyingLapCallback += OnQualifyingLap;
        RouterSubscription started = EventRouter.Global.Subscribe(new EventRouter.Handler0(OnRaceStarted), MultiplayerEventCode.RaceStarted);
        try
        {
            foreach (string line in new[] { "tap RaceButton", "tap GameModeItem(Clone)#1", "tap SeriesItem(Clone)#1", "wait 15" })
            {
                Host.Execute(line);
            }
            qualify();
            Host.Execute("wait 6");
        }
        finally
        {
            RaceManager.QualifyingLapCallback -= OnQualifyingLap;
            started.Dispose();
        }

        Assert.Equal(RaceManager.F1RaceMode.RealTime, RaceManager.GetRaceMode());
        Assert.NotNull(m_grid);
        Assert.Equal(Enumerable.Range(1, m_grid.Count), m_grid.Select(c => c.QualifyingRank));
        for (int i = 1; i < m_grid.Count; i++)
        {
            Assert.True(m_best[m_grid[i - 1]] <= m_best[m_grid[i]]);
        }
        Assert.Equal(coins - SeriesList.Instance.m_series[0].m_wager, SaveManager.Current.SoftCurrency);
    }

    static string Text(string path)
    {
        return CurrentScreen.transform.Find(path).GetComponent<ZalnoviaText>().text;
    }

    [Fact]
    public void GroupASendsBothDriversOutAndStartsTheRaceFromTheirGrid()
    {
        RaceFromHome(ScreenResource.ABGroup.A, () =>
        {
            Assert.IsType<UIQualifyingScreen>(CurrentScreen);
            foreach (string line in new[] { "tap SendOutButton1", "tap SendOutButton", "wait 3",
                "tap SendOutButton1", "type AeroSlider 0.3", "tap HardButton", "tap SendOutButton",
                "tap SendOutButton2", "type GearingSlider 0.7", "tap SendOutButton", "wait 5" })
            {
                Host.Execute(line);
            }

            // The second run went out as set, and each run row shows its own run.
            QualifyingRun run = RaceManager.GetLocalPlayerCar(0).GetQualifyingRun(1);
            Assert.Equal(ETyreType.Hard, run.Tyres);
            Assert.Equal(0.3f, run.Aero);
            Assert.Equal(0.7f, RaceManager.GetLocalPlayerCar(1).GetQualifyingRun(0).Gears);
            Assert.NotEqual(Text("Driver1/Runs/Run1/GapText"), Text("Driver1/Runs/Run2/GapText"));
            // Each driver's row shows the place in qualifying, not on the track.
            Assert.Equal(RaceManager.GetLocalPlayerCar(0).QualifyingRank.ToString(), Text("Driver1/PositionText"));
            Assert.Equal(RaceManager.GetLocalPlayerCar(1).QualifyingRank.ToString(), Text("Driver2/PositionText"));
            Host.Execute("tap ReadyButton");
            Assert.IsType<UICountdownScreen>(CurrentScreen);
        });
    }

    [Fact]
    public void GroupBQualifiesAtOnceAndStartsTheRaceFromTheGrid()
    {
        RaceFromHome(ScreenResource.ABGroup.B, () =>
        {
            Assert.IsType<UIAutoQualifyingScreen>(CurrentScreen);
            Host.Execute("wait 8");
            Host.Execute("tap ReadyButton");
            Host.Execute("wait 12");
        });
    }

    [Fact]
    public void LockedSeriesCannotBePickedAndUnlocksOnceItsFlagsAreWon()
    {
        CrateTests.BootHome(save => { });
        int unlocks = 0;
        RouterSubscription unlocked = EventRouter.Global.Subscribe(new EventRouter.Handler0(() => unlocks++), F1EventCode.SeriesUnlocked);
        Host.Execute("tap RaceButton");
        Host.Execute("tap GameModeItem(Clone)#1");
        Host.Execute("tap SeriesItem(Clone)#2");
        Assert.IsType<UISeriesSelectScreen>(CurrentScreen);

        // Back with the flags: the series unlocks, and stays unlocked after a restart without
        // being shown again.
        SaveManager.Current.m_series1Flags = SeriesList.Instance.m_series[1].m_flagRequirement;
        Host.Execute("tap BackButton");
        Host.Execute("tap GameModeItem(Clone)#1");
        Host.Execute("wait 2");
        Boot();
        Host.Execute("tap RaceButton");
        Host.Execute("tap GameModeItem(Clone)#1");
        Host.Execute("wait 2");
        unlocked.Dispose();
        Assert.Equal(1, unlocks);
        Host.Execute("tap SeriesItem(Clone)#2");
        Assert.IsType<UIMatchmakingScreen>(CurrentScreen);
        Assert.Equal(1, SeriesList.Instance.CurrentSeriesIndex);
    }

    [Fact]
    public void FullCrateSlotsAskFirstWhereYesGoesHomeAndNoRaces()
    {
        CrateTests.BootHome(save =>
        {
            for (int i = 0; i < save.m_crateSlots.Length; i++)
            {
                save.m_crateSlots[i] = new CrateSlot(CrateType.Standard);
            }
        });
        string[] toTheSeries = { "tap RaceButton", "tap GameModeItem(Clone)#1", "tap SeriesItem(Clone)#1" };
        foreach (string line in toTheSeries.Append("tap YesButton"))
        {
            Host.Execute(line);
        }
        Assert.IsType<UIHomeScreen>(CurrentScreen);
        foreach (string line in toTheSeries)
        {
            Host.Execute(line);
        }
        Assert.True(F1GameRules.ScreenManager.IsPopupOpen(PopupNames.YesNoPopup));
        Host.Execute("tap NoButton");
        Assert.IsType<UIMatchmakingScreen>(CurrentScreen);
    }
}
