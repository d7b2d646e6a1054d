/*
 * Keeps one networked player object per connected participant on top of Unity's legacy networking.
 * All instances share a static list whose order sets each player's Index, and LocalPlayer points
 * at the instance this machine owns. Gameplay actions (start race, safety car, tyres, pit state,
 * driving style) go from the owning client to the server as Commands, and the server broadcasts
 * them back as ClientRpcs to RaceManager or EventRouter. Qualifying setup flows through Setup,
 * which sends a Command; the server then calls Setup again with isSync set so that no further
 * Command is sent. OnStartClient must register a player before OnStartLocalPlayer and Start,
 * because both read the index or profile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class NetworkPlayer : NetworkBehaviour
{
    public static NetworkPlayer LocalPlayer { get; protected set; }
    public static int NumberOfPlayers { get { return m_players.Count; } }

    public string Name { get { return m_playerName; } }
    public int Index { get { return m_playerIndex; } }

    /// <summary>
    /// Builds a new two-element array on each read, so writing into the returned array leaves the
    /// player's stored lap values unchanged.
    /// </summary>
    public float[] Laps { get { return new float[] { m_lap1, m_lap2 }; } }
    public float Aerodynamics { get { return m_aerodynamics; } }
    public float Gearing { get { return m_gearing; } }
    public bool IsSetup { get { return m_isSetup; } }
    public int Flags { get { return m_flags; } }
    /// <summary>
    /// The returned struct is a copy, so a caller must go through CmdSetQualifyData to change the
    /// synchronised value.
    /// </summary>
    public QualifyData QualifyingData { get { return m_qualifyData; } }

    [System.Serializable]
    public struct QualifyDriverData
    {
        public string Guid;
        public int Level;
        public float LapTime;
        public ETyreType TyreType;
    }

    [System.Serializable]
    public struct QualifyData
    {
        public QualifyDriverData Driver1;
        public QualifyDriverData Driver2;
    }

    private const float k_distSyncDelta = 2.5f;
    private const string k_defaultPlayerName = "Player";
    private const float k_heatbeatDelta = 7.5f;
    private const int k_maxNameLength = 12;
    /// <summary>
    /// Shared by every instance on this machine; list position is the player index, so adding and
    /// removing must keep it in step with RefreshPlayerIndicies.
    /// </summary>
    private static List<NetworkPlayer> m_players = new List<NetworkPlayer>();

    private float m_lap1;
    private float m_lap2;
    private float m_aerodynamics;
    private float m_gearing;

    private bool m_isSetup;
    private bool m_isLocalPlayer;
    private float m_nextHeatbeat;

    [SyncVar]
    private string m_playerName = k_defaultPlayerName;
    /// <summary>
    /// Not synchronised: each machine works it out from the order in which player objects start
    /// locally, and it stays -1 until OnStartClient runs.
    /// </summary>
    private int m_playerIndex = -1;
    [SyncVar]
    private int m_flags;
    /// <summary>
    /// The hook receives the new value before the field is assigned, so OnQualifyDataChange has to
    /// store it itself.
    /// </summary>
    [SyncVar(hook = "OnQualifyDataChange")]
    private QualifyData m_qualifyData;
    public int m_ranking1;
    public int m_ranking2;

    [SerializeField]
    private PlayerProfile m_localPlayerProfile;

    public UnityEvent QualifyDataChange = new UnityEvent();

    private void Start()
    {
        // Cached here so OnDestroy can choose between the "You" message and the player's name.
        m_isLocalPlayer = isLocalPlayer;
        if (m_isLocalPlayer)
        {
            SetInfo(m_localPlayerProfile.Current.m_username, m_localPlayerProfile.Current.m_flagCount, string.Empty);
        }
    }

    private void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        if (Time.unscaledTime > m_nextHeatbeat)
        {
            m_nextHeatbeat = Time.unscaledTime + k_heatbeatDelta;
        }
    }

    /// <summary>
    /// Removing this player and then renumbering keeps indices contiguous: with players at 0, 1 and
    /// 2, destroying the one at 0 moves the others to 0 and 1.
    /// </summary>
    private void OnDestroy()
    {
        if (m_players.Contains(this))
        {
            m_players.Remove(this);
        }

        RefreshPlayerIndicies();
        if (m_isLocalPlayer)
        {
            EventRouter.Global.RouteEvent(MultiplayerEventCode.PlayerLeft, "You");
            // The local player's object going away is treated as this machine leaving the session.
            F1NetworkManager.Disconnected();
        }
        else
        {
            EventRouter.Global.RouteEvent(MultiplayerEventCode.PlayerLeft, m_playerName);
        }
    }

    public static NetworkPlayer GetPlayer(int index)
    {
        // Only the upper bound is checked; an index at or past the end returns null.
        if (index < m_players.Count)
        {
            return m_players[index];
        }

        return null;
    }

    public static NetworkPlayer GetLocalPlayer()
    {
        return LocalPlayer;
    }

    /// <summary>
    /// Returns the first registered player that is not LocalPlayer: the first player in the list if
    /// LocalPlayer is unset, and null if only the local player is registered.
    /// </summary>
    public static NetworkPlayer GetOtherPlayer()
    {
        foreach (NetworkPlayer player in m_players)
        {
            if (player != NetworkPlayer.LocalPlayer)
            {
                return player;
            }
        }

        return null;
    }

    private void OnQualifyDataChange(QualifyData qualifyData)
    {
        m_qualifyData = qualifyData;
        QualifyDataChange.Invoke();
    }

    /// <summary>
    /// When called from the sync path (isSync true), the name from the message is used and no
    /// Command is sent. Otherwise the local player's name comes from PlayerPrefs and falls back to
    /// "Player" when empty. The first call also raises PlayerJoined, only once.
    /// </summary>
    public void Setup(float lap1, float lap2, float aerodynamics, float gearing, string playerName = null, bool isSync = false)
    {
        if (isLocalPlayer)
        {
            playerName = PlayerPrefs.GetString("PlayerName");
            if (string.IsNullOrEmpty(playerName))
            {
                playerName = k_defaultPlayerName;
            }
            m_playerName = playerName;
        }
        else if (isSync)
        {
            m_playerName = playerName;
        }

        m_lap1 = lap1;
        m_lap2 = lap2;
        m_aerodynamics = aerodynamics;
        m_gearing = gearing;

        // Negative rankings become 0 before the byte cast; values above 255 wrap under C#'s
        // default unchecked cast, so 300 becomes 44.
        byte ranking1 = (byte)(m_ranking1 < 0 ? 0 : m_ranking1);
        byte ranking2 = (byte)(m_ranking2 < 0 ? 0 : m_ranking2);
        if (!isSync)
        {
            // A client that is not yet set up sends the full sync so the server can run Setup for
            // it; the server, or a client already set up, takes the other Command. An index of -1
            // is sent as 255.
            if (!isServer && !m_isSetup)
            {
                CmdFullSyncQualifyingData(m_playerName, lap1, lap2, aerodynamics, gearing, (byte)m_playerIndex, ranking1, ranking2);
            }
            else
            {
                CmdSyncQualifyingData(m_playerName, lap1, lap2, aerodynamics, gearing, (byte)m_playerIndex, ranking1, ranking2);
            }
        }

        if (!m_isSetup)
        {
            m_isSetup = true;
            EventRouter.Global.RouteEvent(MultiplayerEventCode.PlayerJoined, m_playerIndex);
        }
    }

    public void SetPlayerIndex(int index)
    {
        m_playerIndex = index;
    }

    public void StartRace()
    {
        CmdStartRace();
    }

    public void SafetyCar(bool state)
    {
        CmdSafetyCar(state);
    }

    public void SetTyreType(ETyreType tyreType, int carIndex)
    {
        CmdSetTyreType(tyreType, (byte)carIndex);
    }

    public void SetPitState(bool state, int carIndex)
    {
        CmdSetPitState(state, (byte)carIndex);
    }

    public void SetDrivingStyle(EDrivingStyle drivingStyle, int carIndex)
    {
        CmdSetDrivingStyle(drivingStyle, (byte)carIndex);
    }

    public void SetInfo(string playerName, int flags, string profilePicturePath)
    {
        CmdSetInfo(playerName, flags, profilePicturePath);
    }

    private void RefreshPlayerIndicies()
    {
        for (int i = 0; i < m_players.Count; ++i)
        {
            m_players[i].SetPlayerIndex(i);
        }
    }

    private void SyncDistances()
    {
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        // Registration order sets the index: the third player to start on this machine gets Count
        // 3 minus 1, which is 2.
        m_players.Add(this);
        m_playerIndex = m_players.Count - 1;
    }

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();
        LocalPlayer = this;
        // Runs after OnStartClient, so the index sent with the event is already assigned.
        EventRouter.Global.RouteEvent(MultiplayerEventCode.LocalPlayerCreated, m_playerIndex);
    }

    #region Server
    [Command]
    private void CmdSetInfo(string playerName, int flags, string profilePicturePath)
    {
        Debug.Log("[MULTIPLAYER] CmdSetInfo: " + playerName);
        m_playerName = playerName;
        m_flags = flags;
    }

    [Command]
    public void CmdSetQualifyData(QualifyData qualifyData)
    {
        m_qualifyData = qualifyData;
    }

    [Command]
    private void CmdFullSyncQualifyingData(string playerName, float lap1, float lap2, float aerodynamics, float gearing, byte playerIndex, byte ranking1, byte ranking2)
    {
        Debug.Log("Cmd: FullSyncQualifyingData: " + playerIndex);
        // Runs on the server's copy of the sender's object; the loop matches by reference, not by
        // the playerIndex argument, which is only logged.
        for (int i = 0; i < NetworkPlayer.NumberOfPlayers; ++i)
        {
            NetworkPlayer player = NetworkPlayer.GetPlayer(i);
            if (player != null && player == this)
            {
                // Rankings sent by the client are applied only in real-time race mode; other modes
                // keep the server's values.
                if (RaceManager.GetRaceMode() == RaceManager.F1RaceMode.RealTime)
                {
                    player.m_ranking1 = ranking1;
                    player.m_ranking2 = ranking2;
                }
                // isSync true makes Setup store the sent name and skip sending any Command back.
                player.Setup(lap1, lap2, aerodynamics, gearing, playerName, true);
            }
        }
    }

    [Command]
    private void CmdSyncQualifyingData(string playerName, float lap1, float lap2, float aerodynamics, float gearing, byte playerIndex, byte ranking1, byte ranking2)
    {
        Debug.Log("Cmd: SyncQualifyingData: " + playerIndex);
    }

    [Command]
    private void CmdStartRace()
    {
        Debug.Log("Cmd: StartRace");
        RpcStartRace();
    }

    [Command]
    private void CmdSafetyCar(bool state)
    {
        Debug.Log("Cmd: SafetyCar: " + state);
        RpcSafetyCar(state);
    }

    [Command]
    private void CmdSetTyreType(ETyreType tyreType, byte carIndex)
    {
        Debug.Log("Cmd: SetTyreType: " + carIndex + " " + tyreType);
        RpcSetTyreType(tyreType, carIndex);
    }

    [Command]
    private void CmdSetPitState(bool state, byte carIndex)
    {
        Debug.Log("Cmd: SetPitState: " + carIndex + " " + state);
        RpcSetPitState(state, carIndex);
    }

    [Command]
    private void CmdSetDrivingStyle(EDrivingStyle drivingStyle, byte carIndex)
    {
        Debug.Log("Cmd: SetDrivingStyle: " + carIndex + " " + drivingStyle);
        RpcSetDrivingStyle(drivingStyle, carIndex);
    }

    [Command]
    private void CmdHeartbeat(byte playerIndex, byte tyreType1, byte tyreType2, byte drivingStyle1, byte drivingStyle2, float tyreCondition1, float tyreCondition2, bool isGoingToPit1, bool isGoingToPit2)
    {
        Debug.Log("Cmd: Heartbeat: " + playerIndex);
        RpcHeartbeat(playerIndex, tyreType1, tyreType2, drivingStyle1, drivingStyle2, tyreCondition1, tyreCondition2, isGoingToPit1, isGoingToPit2);
    }
    #endregion

    #region Client
    [ClientRpc]
    private void RpcSyncQualifyingData(string playerName, float lap1, float lap2, float aerodynamics, float gearing, byte playerIndex, byte ranking1, byte ranking2, byte weatherIndex)
    {
        Debug.Log("Rpc: SyncQualifyingData: " + playerIndex);
        for (int i = 0; i < NetworkPlayer.NumberOfPlayers; ++i)
        {
            NetworkPlayer player = NetworkPlayer.GetPlayer(i);
            // Matches by locally computed Index, so it relies on every machine ordering players
            // the same way.
            if (player != null && player.Index == playerIndex)
            {
                // The local player's own data is skipped because this machine already set it
                // through its own Setup call.
                if (!player.isLocalPlayer)
                {
                    if (RaceManager.GetRaceMode() == RaceManager.F1RaceMode.RealTime)
                    {
                        player.m_ranking1 = ranking1;
                        player.m_ranking2 = ranking2;
                    }
                    player.Setup(lap1, lap2, aerodynamics, gearing, playerName, true);
                }
            }
        }
    }

    [ClientRpc]
    private void RpcStartRace()
    {
        Debug.Log("Rpc: StartRace");
        // The Rpc runs on the object whose owner asked to start, so only the host's own start
        // request removes the match from the listing.
        if (isServer && isLocalPlayer)
        {
            F1NetworkManager.UnlistMatch();
        }
        F1NetworkManager.AutoReconnect(true);
        EventRouter.Global.RouteEvent(MultiplayerEventCode.RemoteStartRace, null);
    }

    [ClientRpc]
    private void RpcSafetyCar(bool state)
    {
        Debug.Log("Rpc: SafetyCar: " + state);
        EventRouter.Global.RouteEvent(MultiplayerEventCode.SafetyCar, state);
    }

    [ClientRpc]
    private void RpcSetTyreType(ETyreType tyreType, byte carIndex)
    {
        Debug.Log("Rpc: SetTyreType: " + carIndex + " " + tyreType);
        RaceManager.SetTyreType(tyreType, carIndex);
    }

    [ClientRpc]
    private void RpcSetPitState(bool state, byte carIndex)
    {
        Debug.Log("Rpc: SetPitState: " + carIndex + " " + state);
        // Only the pit flag is carried over the network; tyre, aerodynamics and gearing are passed
        // as None.
        RaceManager.SetPitState(state, carIndex, ETyreType.None, EAerodynamics.None, EGearing.None);
    }

    [ClientRpc]
    private void RpcSetDrivingStyle(EDrivingStyle drivingStyle, byte carIndex)
    {
        Debug.Log("Rpc: SetDrivingStyle: " + carIndex + " " + drivingStyle);
        RaceManager.SetDrivingStyle(drivingStyle, carIndex);
    }

    [ClientRpc]
    private void RpcSyncQualifyingRanking(byte[] qualifyingRanking)
    {
        Debug.Log("Rpc: SyncQualifyingRanking");
        if (qualifyingRanking != null)
        {
            for (int i = 0; i < NetworkPlayer.NumberOfPlayers; ++i)
            {
                NetworkPlayer player = NetworkPlayer.GetPlayer(i);
                // The array holds two rankings per player at Index times 2: player 1 reads entries
                // 2 and 3, so the array needs at least 4 entries. A player without a full pair
                // keeps their current rankings.
                int index = player.Index * 2;
                if (index + 1 < qualifyingRanking.Length)
                {
                    player.m_ranking1 = qualifyingRanking[index];
                    player.m_ranking2 = qualifyingRanking[index + 1];
                }
            }
        }
    }

    [ClientRpc]
    private void RpcSyncDistances(float[] distances)
    {
        Debug.Log("Rpc: SyncDistances");
    }

    [ClientRpc]
    private void RpcHeartbeat(byte playerIndex, byte tyreType1, byte tyreType2, byte drivingStyle1, byte drivingStyle2, float tyreCondition1, float tyreCondition2, bool isGoingToPit1, bool isGoingToPit2)
    {
        Debug.Log("Rpc: Heartbeat: " + playerIndex);
    }
    #endregion
}
