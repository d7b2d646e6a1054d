using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The first-time tutorial in group A: every step from a first launch to the home screen, and what a
/// restart or a skip in the middle does.
/// </summary>
public class TutorialTests : EngineTest
{
    // A first launch in parts, each with the step it must stop at: driver 1's qualifying lap, tuned
    // a step at a time, then the practice up to worn tyres (race controls, camera), then its pit
    // stop, then its finish, then the guided new race (home, game mode, series, matchmaking, qualifying
    // against the rival), whose race is forfeited back home.
    static readonly (string[] Lines, FTUEStep Reached)[] s_walk =
    {
        (new[] { "tap ContinueButton", "type NameInput Robin", "tap ContinueButton", "wait 2.5",
            "tap TapToContinue", "tap SendOutButton1", "tap TapToContinue", "tap SoftButton",
            "tap TapToContinue", "tap TapToContinue", "tap TapToContinue",
            "type AeroSlider 0.7", "type GearingSlider 0.4", "tap SendOutButton", "wait 4" },
            FTUEStep.Qualify_NowOtherDriver),
        (new[] { "tap SendOutButton2", "tap SendOutButton", "wait 4", "tap ReadyButton", "wait 10",
            "tap TapToContinue", "tap TapToContinue", "tap Attack1", "wait 6", "tap Driver2Button", "wait 6",
            "drag 50 0", "wait 3", "tap CameraButton", "wait 20" }, FTUEStep.Race_TyreWear),
        (new[] { "tap TapToContinue", "tap Pit1Button", "tap SoftTyres1" }, FTUEStep.Race_DriverPitting),
        (new[] { "tap TapToContinue", "wait 120" }, FTUEStep.Race_CompleteFireworks),
        (new[] { "tap TapToContinue", "tap RaceButton", "tap GameModeItem(Clone)#1", "tap TapToContinue",
            "tap SeriesItem(Clone)#1", "wait 15", "tap TapToContinue",
            "tap SendOutButton1", "tap SendOutButton", "tap SendOutButton2", "tap SendOutButton", "wait 5",
            "tap ReadyButton", "wait 6", "tap PauseButton", "tap YesButton" }, FTUEStep.Ended)
    };

    readonly List<FTUEStep> m_steps = new List<FTUEStep>();
    readonly List<string> m_errors = new List<string>();

    // Each step is logged to analytics as it begins; an error is a missing view or data.
    void Record(string condition, string stackTrace, LogType type)
    {
        Match step = Regex.Match(condition, @"^\[Analytics\] FTUEStep\(\d+, (\w+)\)");
        if (step.Success)
        {
            m_steps.Add(Enum.Parse<FTUEStep>(step.Groups[1].Value));
        }
        if (type == LogType.Error)
        {
            m_errors.Add(condition);
        }
    }

    static void Run(IEnumerable<string> lines)
    {
        foreach (string line in lines)
        {
            Host.Execute(line);
        }
    }

    [Fact]
    public void FirstLaunchWalksEveryStepInOrderAndLandsHome()
    {
        Application.logMessageReceived += Record;
        try
        {
            Boot();
            foreach ((string[] lines, FTUEStep reached) in s_walk)
            {
                Run(lines);
                Assert.Equal(reached, FTUEConfiguration.CurrentFTUEStep());
                if (reached == FTUEStep.Qualify_NowOtherDriver)
                {
                    QualifyingRun run = RaceManager.GetLocalPlayerCar(0).GetQualifyingRun(0);
                    Assert.Equal((0.7f, 0.4f), (run.Aero, run.Gears));
                }
                else if (reached == FTUEStep.Race_DriverPitting)
                {
                    // The race waits while the pit-stop dialog is read.
                    AICar car = RaceManager.GetLocalPlayerCar(0);
                    float distance = car.TrackDistance;
                    Run(new[] { "wait 30" });
                    Assert.Equal(distance, car.TrackDistance);
                }
                else if (reached == FTUEStep.Race_CompleteFireworks)
                {
                    Assert.Equal(1, RaceManager.GetLocalPlayerCar(0).NumberOfPitStops);
                }
            }
        }
        finally
        {
            Application.logMessageReceived -= Record;
        }

        Assert.Empty(m_errors);
        Assert.Equal(Enum.GetValues<FTUEStep>(), m_steps);
        Assert.Equal(1000, SaveManager.Current.m_ftueStep);
        Assert.Equal("Robin", SaveManager.Current.m_playerName);
        Assert.IsType<UIHomeScreen>(CurrentScreen);
        Assert.DoesNotContain(ZalnoviaScreenManager.OpenOverlays, o => o.name.StartsWith("FTUE"));
    }

    // Driver 2 may be set up first; driver 1, whose tyres the tutorial watches, then goes out on the
    // longest-lasting tyre and is told to conserve, and still wears them down before the finish.
    [Fact]
    public void DriverTwoFirstWithDriverOneOnHardTyresReachesTheTyreWearStep()
    {
        Boot();
        Run(new[] { "tap ContinueButton", "type NameInput Robin", "tap ContinueButton", "wait 2.5",
            "tap TapToContinue", "tap SendOutButton2", "tap TapToContinue", "tap SoftButton",
            "tap TapToContinue", "tap TapToContinue", "tap TapToContinue",
            "type AeroSlider 0.5", "type GearingSlider 0.5", "tap SendOutButton", "wait 4",
            "tap SendOutButton1", "tap HardButton", "tap SendOutButton", "wait 4", "tap ReadyButton", "wait 10",
            "tap TapToContinue", "tap TapToContinue", "tap Conserve1", "wait 6", "tap Driver2Button", "wait 6",
            "drag 50 0", "wait 3", "tap CameraButton", "wait 90" });

        AICar car = RaceManager.GetLocalPlayerCar(0);
        Assert.Equal(FTUEStep.Race_TyreWear, FTUEConfiguration.CurrentFTUEStep());
        Assert.Equal(ETyreType.Hard, car.CurrentTyres);
        Assert.False(car.HasFinishedRace());
    }

    [Fact]
    public void RestartReplaysThePracticeAndStepsBackToTheLastResumableStep()
    {
        Boot();
        Run(s_walk[0].Lines.Take(6));
        Assert.Equal(FTUEStep.Qualify_PickTyres, FTUEConfiguration.CurrentFTUEStep());

        Boot();
        Assert.Equal(FTUEStep.Intro, FTUEConfiguration.CurrentFTUEStep());
        Assert.IsType<UIFTUEIntroScreen>(CurrentScreen);

        // The rival's qualifying needs the track its matchmaking loaded: back to the series pick.
        SaveManager.Current.m_ftueStep = (int)FTUEStep.NewRace_Rival;
        SaveManager.Save();
        Boot();
        Assert.Equal(FTUEStep.NewRace_Series1, FTUEConfiguration.CurrentFTUEStep());
        Assert.IsType<UISeriesSelectScreen>(CurrentScreen);
        Assert.Contains(ZalnoviaScreenManager.OpenOverlays, o => o.name == "FTUESeries1");
    }

    // A name sent while the question is still being typed moves the intro on, as one sent after.
    [Fact]
    public void ANameSentWhileTheQuestionIsTypedMovesTheIntroOn()
    {
        Boot();
        CurrentScreen.GetComponentInChildren<UIAnimatedText>().m_secondsPerLetter = 0.05f;
        Run(new[] { "tap ContinueButton", "type NameInput Robin", "wait 3", "tap ContinueButton" });

        Assert.Equal("Robin", SaveManager.Current.m_playerName);
        Assert.NotEqual(FTUEStep.Intro, FTUEConfiguration.CurrentFTUEStep());
    }

    [Fact]
    public void SkipOnTheHomeDialogEndsTheTutorial()
    {
        Boot();
        SaveManager.Current.m_ftueStep = (int)FTUEStep.NewRace_RaceBtn;
        SaveManager.Save();
        Boot();

        Host.Execute("tap SkipButton");
        Assert.Equal(1000, SaveManager.Current.m_ftueStep);
        Assert.True(SaveManager.Current.m_switchedDriversInFTUE);
        Assert.DoesNotContain(ZalnoviaScreenManager.OpenOverlays, o => o.name.StartsWith("FTUE"));
        Host.Execute("tap RaceButton");
        Assert.IsType<UIGameModeSelectScreen>(CurrentScreen);
    }
}
