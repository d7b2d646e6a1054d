/*
 * Starts a race on one track directly. It creates the singletons and save the race needs, then
 * starts loading the track. Once a RaceManager exists, it configures it, fakes qualifying,
 * completes the countdown and switches to the race screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrackTester : MonoBehaviour
{
    public F1TrackData TrackData;
    public WeatherSystem Weather;
    [SerializeField] PlayerProfile m_localPlayerProfile;
    [SerializeField] PlayerProfile m_rivalPlayerProfile;

    void Start()
    {
        ZalnoviaSingleton<ZalnoviaPlayerPrefs>.Create();
        ZalnoviaSingleton<ZalnoviaNotifications>.Create();
        ZalnoviaText.SetLocalisationSystem(BootLoader.Localise, BootLoader.LocaliseKeyExists);
        this.CreateSaveSystem();
        this.LoadTrack();
    }

    public void LoadTrack()
    {
        this.TrackData.StartLoadAsync();
        StartCoroutine(loadCheck());
    }

    IEnumerator loadCheck()
    {
        // Instantiate is called on each frame where the data has loaded and no RaceManager exists
        // yet; the loop ends once one appears.
        while (!RaceManager.HasInstance)
        {
            if (this.TrackData.IsLoaded)
            {
                this.TrackData.Instantiate();
            }

            yield return new WaitForEndOfFrame();
        }

        onTrackLoaded();
    }

    void onTrackLoaded()
    {
        EventRouter.Global.RouteEvent(F1EventCode.TrackSet);
        RaceManager.TrackData = this.TrackData;
        RaceManager.LocalPlayerName = m_localPlayerProfile.Current.m_username;
        RaceManager.RemotePlayerName = m_rivalPlayerProfile.Current.m_username;
        RaceManager.Setup();
        RaceManager.Track.FakeQualifyRanks();
        RaceManager.InitRace();
        RaceManager.OnCountdownComplete();
        RaceManager.CameraController.FakeStartRace();
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.RaceScreen);
    }

    void CreateSaveSystem()
    {
        ZalnoviaSaveManager<Save>.Create<SaveManager>();

        // The || short-circuits, so loading is tried only when a save exists. A missing or
        // unloadable save is replaced by a reset one.
        if (!ZalnoviaSaveManager<Save>.HasSave(SaveManager.k_saveName) || !ZalnoviaSaveManager<Save>.LoadlLocal(SaveManager.k_saveName))
        {
            ZalnoviaSaveManager<Save>.ResetLocal(SaveManager.k_saveName);
        }
    }
}
