using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UIRealQualifyingOverlay : ZalnoviaScreenBase
{
    //subscribe to racemanager car qualified time callback
    //show a gameobject and make an update i.e. a text 
    [SerializeField]
    UIQualifyingDriver[] m_rivalDrivers = null;

    //need access to the card library in order to turn the network info into a valid card
    [SerializeField]
    CardLibrary m_cardLibrary;

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        // The subscription is added on transition in and removed on transition out. Keep the pair
        // matched, or the handler is added twice or keeps running while the overlay is closed.
        RaceManager.QualifyingLapCallback += this.qualifyCallback;
        refresh();
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();

        RaceManager.QualifyingLapCallback -= this.qualifyCallback;
    }
    
    /// <summary>
    /// The lap details are ignored; any qualifying lap redraws both rival rows.
    /// </summary>
    void qualifyCallback(float time, int driverIndex, int position)
    {
        refresh();
    }

    /// <summary>
    /// this will be called at a fixed rate by the session controller
    /// when a value has changed
    /// </summary>
    public void UpdateNetworkedRivalQualifyData()
    {
        NetworkPlayer.QualifyData networkPlayerData = NetworkPlayer.GetOtherPlayer().QualifyingData;

        // The UI slot's presence gates updating each rival car. m_rivalDrivers needs at least two
        // entries or this indexing throws.
        if (m_rivalDrivers[0])
        {
            //we need to update the card in the car class
            RaceManager.GetRivalPlayerCar(0).UpdateFromNetwork(networkPlayerData.Driver1);
        }

        if (m_rivalDrivers[1])
        {
            //we need to update the card in the car class
            RaceManager.GetRivalPlayerCar(1).UpdateFromNetwork(networkPlayerData.Driver2);
        }

        // An empty Driver1 guid means no loadout has arrived yet, so the loadout and lap callbacks
        // are skipped. Driver2 is read whenever Driver1 is set.
        if (string.IsNullOrEmpty(networkPlayerData.Driver1.Guid) == false)
        {
            TeamLoadout opponentLoadout = SeriesList.Instance.GetTeamLoadout(Team.Opponent);
            opponentLoadout.Driver1 = m_cardLibrary.GetDriver(networkPlayerData.Driver1.Guid, networkPlayerData.Driver1.Level);
            opponentLoadout.Driver2 = m_cardLibrary.GetDriver(networkPlayerData.Driver2.Guid, networkPlayerData.Driver2.Level);

            //we need to trigger the car finish lap callback
            RaceManager.CarHasFinishedLap(RaceManager.GetRivalPlayerCar(0), RaceManager.GetRivalPlayerCar(0).CarIndex);
            RaceManager.CarHasFinishedLap(RaceManager.GetRivalPlayerCar(1), RaceManager.GetRivalPlayerCar(1).CarIndex);
        }

        refresh();
    }

    //setup the rivals in the qualifyig area
    private void refresh()
    {
        if (m_rivalDrivers[0])
        {
            m_rivalDrivers[0].Show(RaceManager.GetRivalPlayerCar(0));
        }

        if (m_rivalDrivers[1])
        {
            m_rivalDrivers[1].Show(RaceManager.GetRivalPlayerCar(1));
        }
    }
}
