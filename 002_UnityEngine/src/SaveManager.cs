/*
 * Writes the current Save to local storage under one fixed slot name.
 */
using UnityEngine;

public class SaveManager : ZalnoviaSaveManager<Save>
{
    public const string k_saveName = "f1save";

    public static void Save()
    {
        ZalnoviaSaveManager<Save>.SaveLocal(k_saveName);
    }
}
