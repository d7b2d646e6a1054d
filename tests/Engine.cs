using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene and an empty data folder, as a fresh install would.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    readonly List<string> m_exceptions = new List<string>();

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_dataPath);
        EngineLoop.Reset();
        Application.logMessageReceived += RecordException;
    }

    /// <summary>
    /// The engine logs a fault in the game's code and goes on, as Unity does: a test fails on it.
    /// </summary>
    void RecordException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            m_exceptions.Add(condition + "\n" + stackTrace);
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= RecordException;
        EngineLoop.Reset();
        if (Directory.Exists(m_dataPath))
        {
            Directory.Delete(m_dataPath, true);
        }
        Assert.Empty(m_exceptions);
    }

    /// <summary>
    /// Starts the game as the host does, from the Boot prefab.
    /// </summary>
    protected static void Boot()
    {
        EngineLoop.Reset();
        Assert.True(Host.Boot("Boot"));
    }

    protected static ZalnoviaScreenBase CurrentScreen
    {
        get { return ZalnoviaScreenManager.CurrentScreen; }
    }

    protected static GameObject Spawn(string prefab)
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
    }
}
