// Stand-in for the maker's save system: the save root T kept as a JSON file
// <Application.persistentDataPath>/<name>.json, written and read with Newtonsoft.Json (public
// fields and properties, dictionaries, DateTimes, classes built through their constructor).
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ZalnoviaSaveRoot
{
}

public class ZalnoviaSaveManager<T>
    where T : ZalnoviaSaveRoot, new()
{
    static ZalnoviaSaveManager<T> s_instance;

    /// <summary>
    /// The save in use; null until one is loaded or reset.
    /// </summary>
    public static T Current { get; private set; }

    public static bool HasInstance
    {
        get { return Current != null; }
    }

    public static TManager Create<TManager>()
        where TManager : ZalnoviaSaveManager<T>, new()
    {
        if (s_instance == null)
        {
            s_instance = new TManager();
        }
        return (TManager)s_instance;
    }

    public static bool HasSave(string name)
    {
        return File.Exists(FilePath(name));
    }

    /// <summary>
    /// Replaces Current with the saved one; false, leaving Current as it was, when the file is
    /// missing or can't be read.
    /// </summary>
    public static bool LoadlLocal(string name)
    {
        try
        {
            T save = JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath(name)));
            if (save == null)
            {
                return false;
            }
            Current = save;
            return true;
        }
        catch (Exception e) when (e is IOException || e is JsonException)
        {
            Debug.LogWarning("Could not load save " + name + ": " + e.Message);
            return false;
        }
    }

    public static void ResetLocal(string name)
    {
        Current = new T();
        SaveLocal(name);
    }

    public static void SaveLocal(string name)
    {
        File.WriteAllText(FilePath(name), JsonConvert.SerializeObject(Current, Formatting.Indented));
    }

    static string FilePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".json");
    }
}
