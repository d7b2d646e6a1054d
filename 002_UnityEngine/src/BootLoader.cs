using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The boot scene's start: sets up the framework services, localisation and the save, gives a
/// first launch its crate slots, loadout and leaderboard, then opens the first screen.
/// </summary>
public class BootLoader : MonoBehaviour
{
    static Localisation m_localisation;

    [SerializeField]
    Localisation m_localisationTable;
    [SerializeField]
    FTUEConfiguration m_ftueConfiguration;
    [SerializeField]
    CardInventory m_cardInventory;
    [SerializeField]
    Leaderboard m_leaderboard;
    [SerializeField]
    Divisions m_divisions;
    [SerializeField]
    TeamLoadout m_playerLoadout;

    /// <summary>
    /// The English text of a key; a missing key gives the key itself.
    /// </summary>
    public static string Localise(string key)
    {
        var row = m_localisation.dataArray.FirstOrDefault(x => x.Key == key);
        return row != null ? row.EN : key;
    }

    public static bool LocaliseKeyExists(string key)
    {
        return m_localisation.dataArray.Any(x => x.Key == key);
    }

    void Start()
    {
        ZalnoviaSingleton<ZalnoviaPlayerPrefs>.Create();
        ZalnoviaSingleton<ZalnoviaNotifications>.Create();
        m_localisation = m_localisationTable;
        ZalnoviaText.SetLocalisationSystem(BootLoader.Localise, BootLoader.LocaliseKeyExists);

        ZalnoviaSaveManager<Save>.Create<SaveManager>();
        // A missing save or one that fails to load is replaced by a fresh reset save.
        if (!ZalnoviaSaveManager<Save>.HasSave(SaveManager.k_saveName) || !ZalnoviaSaveManager<Save>.LoadlLocal(SaveManager.k_saveName))
        {
            ZalnoviaSaveManager<Save>.ResetLocal(SaveManager.k_saveName);
        }

        var save = SaveManager.Current;
        if (save.m_firstTimeSetup)
        {
            save.m_installDate = DateTime.Now;
            save.m_crateSlots = new CrateSlot[CrateInventory.k_maxSlots];
            // With no saved loadout the library's defaults are loaded, then saved as the player's own cards.
            foreach (var guid in CardLibrary.Instance.GetDefaults())
            {
                m_cardInventory.UnlockItem(guid);
            }
            m_playerLoadout.Load(m_cardInventory);
            m_playerLoadout.Save();
            m_leaderboard.CreateLeaderboard(m_divisions.dataArray[0]);
            save.m_firstTimeSetup = false;
            SaveManager.Save();
        }
        else
        {
            m_leaderboard.LoadLeaderboard();
            m_playerLoadout.Load(m_cardInventory);
        }

        CardLibrary.Instance.CacheUsefulCollections();
        m_ftueConfiguration.Init();
        if (FTUEConfiguration.IsFTUEInProgress())
        {
            FTUEConfiguration.Resume();
        }
        else
        {
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.HomeScreen);
        }
    }
}
