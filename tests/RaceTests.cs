/*
 * Each test restarts the engine with the tutorial marked ended and saved, boots the track tester,
 * then advances the engine loop in fixed steps and asserts on the cars, the race manager and the
 * race screen's widgets. Helpers poll a condition in half-second steps, list the racing cars
 * without the safety car, and read a screen text or toggle by path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The race from TrackTester (past the tutorial) on the race screen: the finish, a pit stop, a
/// breakdown, the safety car and rain.
/// </summary>
public class RaceTests : EngineTest
{
    static void StartRace()
    {
        // The tutorial step is saved before the loop reset and boot, so the track tester starts
        // past it, as the race-screen assert checks.
        Boot();
        SaveManager.Current.m_ftueStep = (int)FTUEStep.Ended;
        SaveManager.Save();
        EngineLoop.Reset();
        Assert.True(Host.Boot("TrackTester"));
        Assert.IsType<UIRaceScreen>(CurrentScreen);
    }

    static IEnumerable<AICar> Cars()
    {
        // The safety car is one of the track's cars, so it is filtered out; the finish test
        // expects 14 ranked cars from this list.
        return Enumerable.Range(0, RaceManager.Track.NumCars).Select(RaceManager.Track.GetCar).Where(c => c.Type != ECarType.SafetyCar);
    }

    static string Text(string path)
    {
        return CurrentScreen.transform.Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// Runs in half-second steps until the condition holds, for at most the given seconds.
    /// </summary>
    static void WaitFor(System.Func<bool> condition, float seconds)
    {
        // The condition is checked before each step, so a condition that already holds runs no
        // time; for 90 seconds this makes at most 180 steps. The final assert fails the test if
        // time runs out first.
        for (float t = 0f; t < seconds && !condition(); t += 0.5f)
        {
            EngineLoop.RunSeconds(0.5f);
        }
        Assert.True(condition());
    }

    [Fact]
    public void AOneLapRaceFinishesOnceWithEveryCarRankedAndTheTeamsScored()
    {
        StartRace();
        // A single lap keeps the race inside the 90-second wait.
        RaceManager.LapCount = 1;
        // Off the grid every wheel runs on the asphalt between the kerbs, so the cars sit on the
        // flat track and none is raised onto a kerb.
        EngineLoop.RunSeconds(0.5f);
        // The height is compared to 3 decimal places.
        Assert.All(Cars(), c => Assert.Equal(0f, c.transform.position.y, 3));
        int finished = 0;
        // Counts every RaceFinished event, so the test can show it fired once even after all cars
        // are done.
        RouterSubscription raceFinished = EventRouter.Global.Subscribe(new EventRouter.Handler0(() => finished++), MultiplayerEventCode.RaceFinished);
        WaitFor(() => finished > 0, 90f);
        // Half a second more lets the widget show the rank before it is read.
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(RaceManager.GetLocalPlayerCar(0).RaceRank.ToOrdinal(), Text("Driver1Button/Driver1Widget/RankText"));

        // Waits for the rest of the field, finished or retired, before the event count is checked.
        WaitFor(() => Cars().All(c => c.HasFinishedRace() || c.HasRetired), 60f);
        raceFinished.Dispose();
        Assert.Equal(1, finished);
        Assert.Equal(1, SaveManager.Current.m_racesFinished);
        // Ranks 1 to 14 each appear once: no ties and no gaps.
        Assert.Equal(Enumerable.Range(1, 14), Cars().Select(c => c.RaceRank).OrderBy(r => r));
        TeamInfo player = RaceManager.Track.GetTeam(Team.Player);
        TeamInfo rival = RaceManager.Track.GetTeam(Team.Opponent);
        // A team's score is the sum of the points for each of its cars' ranks; equal scores make a
        // draw, otherwise the higher score wins.
        Assert.Equal(player.Cars.Sum(c => F1GameRules.GetScoreForRank(c.RaceRank)), player.m_score);
        Assert.Equal(player.m_score == rival.m_score ? RaceResult.Draw : player.m_score > rival.m_score ? RaceResult.PlayerWon : RaceResult.RivalWon,
            RaceManager.Track.Result);
    }

    [Fact]
    public void ARaceThatEndsWhileTheFootageIsShownMovesOnToTheResultsOnceBack()
    {
        StartRace();
        RaceManager.LapCount = 1;
        // The footage is left by tapping the background after the player has finished, and three
        // seconds later the results screen must be up.
        Host.Execute("tap FootageButton");
        WaitFor(RaceManager.HasPlayerFinished, 90f);
        Host.Execute("tap Background");
        Host.Execute("wait 3");
        Assert.IsType<UIRaceFinishedScreen>(CurrentScreen);
    }

    [Fact]
    public void ATyreChosenOnThePitControlsIsFittedAtTheStop()
    {
        StartRace();
        AICar car = RaceManager.GetLocalPlayerCar(0);
        // The car starts on softs, so fitting hards is a visible change.
        Assert.Equal(ETyreType.Soft, car.CurrentTyres);
        // Those told of the change read the car as it now is.
        var told = new List<(bool, ETyreType)>();
        // The handler reads the car when the event fires, so each tuple is what a listener sees at
        // that moment.
        RouterSubscription updated = EventRouter.Global.Subscribe(new EventRouter.Handler0(() => told.Add((car.DoPitStop, car.NextPitTyres))), MultiplayerEventCode.TyresOrPitUpdated);
        Host.Execute("tap Pit1Button");
        Host.Execute("tap HardTyres1");
        updated.Dispose();
        Assert.True(car.DoPitStop);
        // The two taps route a single update between them, and it already reads pit on with hard
        // tyres.
        Assert.Equal(new[] { (true, ETyreType.Hard) }, told);

        // By the time the stop counter reaches 1 the hard tyres are fitted.
        WaitFor(() => car.NumberOfPitStops == 1, 90f);
        Assert.Equal(ETyreType.Hard, car.CurrentTyres);
        // Only after the car leaves the pit lane is the pit flag checked as cleared and the tyres
        // checked as nearly new.
        WaitFor(() => !car.InPitLane, 30f);
        Assert.False(car.DoPitStop);
        Assert.True(car.TyreCondition > 0.9f);
    }

    static bool IsOn(string path)
    {
        return CurrentScreen.transform.Find(path).GetComponent<Toggle>().isOn;
    }

    // The strategy screen shows the car's orders as given on the race screen and leaves them be;
    // a change made there reaches the car on Confirm.
    [Fact]
    public void TheStrategyScreenShowsEachCarAsItIsAndChangesItOnlyOnConfirm()
    {
        StartRace();
        AICar car = RaceManager.GetLocalPlayerCar(0);
        // Orders are given on the race screen; Conserve1 after Attack1 leaves Conserve as the
        // style.
        foreach (string line in new[] { "tap Attack1", "tap Pit1Button", "tap HardTyres1", "tap Conserve1" })
        {
            Host.Execute(line);
        }
        // The screen is opened twice, closed first by Cancel and then by Confirm; both times the
        // toggles mirror the car, and confirming unchanged toggles changes nothing.
        foreach (string close in new[] { "tap CancelButton", "tap ConfirmButton" })
        {
            Host.Execute("tap StrategyButton");
            Assert.True(IsOn("DrivingStyle/Conserve") && IsOn("PitMode/PitThisLap") && IsOn("Tyres/HardTyres"));
            Host.Execute(close);
        }
        Assert.Equal((EDrivingStyle.Conserve, true, ETyreType.Hard), (car.CurrentDrivingStyle, car.DoPitStop, car.NextPitTyres));

        foreach (string line in new[] { "tap StrategyButton", "tap Attack", "tap SoftTyres", "tap LetTeamMatePass", "tap CancelButton" })
        {
            Host.Execute(line);
        }
        // After Cancel the car still has Conserve and hard tyres, so the style and tyre taps on
        // the strategy screen did not reach it.
        Assert.Equal((EDrivingStyle.Conserve, ETyreType.Hard, ETeamOrders.AllowPast), (car.CurrentDrivingStyle, car.NextPitTyres, car.CurrentTeamOrders));
        foreach (string line in new[] { "tap StrategyButton", "tap Attack", "tap SoftTyres", "tap ConfirmButton" })
        {
            Host.Execute(line);
        }
        Assert.Equal((EDrivingStyle.Attack, ETyreType.Soft), (car.CurrentDrivingStyle, car.NextPitTyres));

        Host.Execute("tap Driver2Button");
        Host.Execute("tap StrategyButton");
        // The second driver's screen shows racing the team-mate, matching that car's Race order
        // after Cancel.
        Assert.True(IsOn("TeamOrders/RaceTeamMate"));
        Host.Execute("tap CancelButton");
        Assert.Equal(ETeamOrders.Race, RaceManager.GetLocalPlayerCar(1).CurrentTeamOrders);
    }

    [Fact]
    public void ABrokenRearWingRaisesTheRearWingFeedbackOnTheDriversPanel()
    {
        StartRace();
        AICar car = RaceManager.GetLocalPlayerCar(0);
        // Waits for lap 2, so the breakdown happens mid-race.
        WaitFor(() => car.CurrentLap == 2, 90f);
        var shown = new List<PlayingLine>();
        // Handler1 passes the payload as an object, which is cast back to the line shown.
        RouterSubscription feedback = EventRouter.Global.Subscribe(new EventRouter.Handler1(line => shown.Add((PlayingLine)line)), MultiplayerEventCode.ShowDriverFeedback);

        // The rear wing's rolled lifetime runs out now.
        float[] lifetimes = (float[])typeof(AICar).GetField("m_reliability", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(car);
        // Zeroing the wing's entry in the private reliability array makes it fail, and a single
        // run of the loop lets the car react.
        lifetimes[(int)EBreakdownComponentIndex.RearWing] = 0f;
        EngineLoop.Run(1);
        feedback.Dispose();

        // Exactly one feedback for the first driver carries the rear-wing breakdown id; its action
        // is a pit stop and its text is what Feedback1 shows.
        PlayingLine line = shown.Single(l => l.DriverIndex == 0 && l.FeedbackId == EFeedbackId.BreakdownRearWing);
        Assert.Equal(EFeedbackActionId.PitStop, line.ActionId);
        Assert.Equal(line.Text, Text("Feedback1/FeedbackText"));
    }

    [Fact]
    public void ARetiredCarBringsOutTheSafetyCarUntilItIsCleared()
    {
        StartRace();
        // The host calls RetireFromRace on AICar3, and the safety car must be out within 30
        // seconds.
        Host.Execute("call AICar3 RetireFromRace");
        WaitFor(() => RaceManager.IsSafetyCarActive, 30f);
        // While the safety car is out, the first driver's Attack toggle cannot be used and the
        // sign is visible.
        Assert.False(CurrentScreen.transform.Find("StyleControls1/Attack1").GetComponent<Toggle>().interactable);
        Assert.True(CurrentScreen.transform.Find("SafetyCarSign").GetComponent<UIAnimatorToggle>().IsVisible);

        WaitFor(() => !RaceManager.IsSafetyCarActive, 90f);
        // Once it goes in, no safety car is wanted and the toggle works again.
        Assert.Equal(0, RaceManager.WantSafetyCar);
        Assert.True(CurrentScreen.transform.Find("StyleControls1/Attack1").GetComponent<Toggle>().interactable);
    }

    [Fact]
    public void ACommentShownOverAnotherStaysForItsOwnTime()
    {
        StartRace();
        UIAnimatorToggle commentary = CurrentScreen.transform.Find("Commentary").GetComponent<UIAnimatorToggle>();
        // The second comment arrives 2 seconds into the first one's 3. At 4 seconds the first
        // would be over, so a visible panel means the second keeps its own 3 seconds, to 5.
        EventRouter.Global.RouteEvent(MultiplayerEventCode.ShowCommentary, new PlayingLine { Title = "Lap 1", Text = "Clean start", Duration = 3f });
        EngineLoop.RunSeconds(2f);
        EventRouter.Global.RouteEvent(MultiplayerEventCode.ShowCommentary, new PlayingLine { Title = "Lap 1", Text = "Into turn one", Duration = 3f });
        EngineLoop.RunSeconds(2f);
        Assert.True(commentary.IsVisible);
    }

    [Fact]
    public void RainWetsTheTrackAndStartsTheRainEffects()
    {
        StartRace();
        // Rain falls at a weather factor of 50 or more: a quarter of a range from 20 to 60.
        RaceManager.Weather.MinWeatherFactor = 20f;
        RaceManager.Weather.MaxWeatherFactor = 60f;
        // (60 − 50) / (60 − 20) = 10 / 40, hence 25 percent.
        Assert.Equal(25f, RaceManager.PercentageChanceOfRain, 3);
        ParticleSystem rain = GameObject.Find("RainFalling").GetComponent<ParticleSystem>();
        // At factor 0 the weather is sunny and dry, and the wetness is kept to compare after the
        // rain.
        SetWeather(0f);
        float dry = RaceManager.TrackWetness;
        Assert.Equal(WeatherType.Sunny, RaceManager.CurrentWeather);
        Assert.False(rain.isPlaying);
        Assert.True(dry < 1f);

        // At 90, well over 50, heavy rain falls and the wetness has already risen after one
        // second.
        SetWeather(90f);
        Assert.Equal(WeatherType.HeavyRain, RaceManager.CurrentWeather);
        Assert.True(rain.isPlaying);
        Assert.True(RaceManager.TrackWetness > dry);
        // Wetness climbs until the track is marked wet and the level reaches 1, which reads as
        // "100" after another short step.
        WaitFor(() => RaceManager.Track.Wetness == AITrackWetness.Wet && RaceManager.TrackWetness >= 1f, 60f);
        EngineLoop.RunSeconds(0.1f);
        Assert.Equal("100", Text("Weather/Wetness/WetnessText"));
    }

    /// <summary>
    /// The weather settles on one factor for good, and a second passes.
    /// </summary>
    static void SetWeather(float factor)
    {
        // Equal minimum and maximum leave the weather no range, and Init restarts it from that
        // factor.
        RaceManager.Weather.MinWeatherFactor = RaceManager.Weather.MaxWeatherFactor = factor;
        RaceManager.Weather.Init();
        EngineLoop.RunSeconds(1f);
    }
}
