/*
 * Checks what booting from the Boot prefab does with the save: a first launch makes a fresh save
 * and opens the tutorial intro, a second launch after the tutorial ended opens the home screen
 * with the same leaderboard, and a save file that cannot be read is replaced by a fresh one. Each
 * Boot resets the engine first, so a later Boot sees only what was written to disk.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
    [Fact]
    public void FirstLaunchMakesTheSaveAndOpensTheTutorial()
    {
        Boot();

        Save save = SaveManager.Current;
        Assert.False(save.m_firstTimeSetup);
        Assert.Equal(CrateInventory.k_maxSlots, save.m_crateSlots.Length);
        Assert.All(save.m_crateSlots, Assert.Null);
        string[] defaults = CardLibrary.Instance.GetDefaults();
        Assert.Equal(defaults[0], save.m_frontWing1Guid);
        Assert.Equal(defaults[6], save.m_driver1Guid);
        Assert.Equal(defaults[7], save.m_driver2Guid);
        Assert.Equal(100, save.m_leaderboard.Count);
        Assert.Equal(0, save.m_currentDivision);
        Assert.True(File.Exists(Path.Combine(m_dataPath, SaveManager.k_saveName + ".json")));
        Assert.IsType<UIFTUEIntroScreen>(CurrentScreen);
    }

    [Fact]
    public void EndedTutorialOpensTheHomeScreenWithTheSavedLeaderboard()
    {
        Boot();
        SaveManager.Current.m_ftueStep = (int)FTUEStep.Ended;
        string firstRival = SaveManager.Current.m_leaderboard[0].m_playerName;
        // The next Boot resets the engine and reads the save from disk, so without this write the
        // ended tutorial and the leaderboard would not carry over.
        SaveManager.Save();

        Boot();

        Assert.IsType<UIHomeScreen>(CurrentScreen);
        Assert.Equal(firstRival, SaveManager.Current.m_leaderboard[0].m_playerName);
        Assert.Equal(Division.Beginner, Resources.Load<Leaderboard>("Data/Leaderboard").CurrentDivisionsData.DIVISION);
    }

    [Fact]
    public void UnreadableSaveIsReplacedByAFreshOne()
    {
        Directory.CreateDirectory(m_dataPath);
        // This text is not valid JSON, so loading has to fail and boot must fall back to a
        // first-launch save.
        File.WriteAllText(Path.Combine(m_dataPath, SaveManager.k_saveName + ".json"), "{ not a save");

        Boot();

        Assert.False(SaveManager.Current.m_firstTimeSetup);
        Assert.Equal(100, SaveManager.Current.m_leaderboard.Count);
        Assert.IsType<UIFTUEIntroScreen>(CurrentScreen);
    }
}
