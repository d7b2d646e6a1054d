/*
 * Drives Unity's legacy UNET matchmaking through one shared component. Join lists matches named
 * F1Match and joins the last one returned, or creates an 8-player match when none exist. The
 * matchmaker callbacks then start a host or client and move to InMatch. Static wrappers forward to
 * the registered instance and do nothing when none is set. While in a match, Update watches for a
 * join timeout. After Disconnected is reported with auto-reconnect on, Update retries the last
 * match every 6 s until it succeeds or runs out of attempts.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(NetworkManager))]
public class F1NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Only InMatch and the reconnect flag make Update do work. Error is set by any failed
	/// matchmaker callback and stays until another call changes the state.
	/// </summary>
	public enum MatchmakingState
	{
		None					= -1,
		LookingForMatch 		= 0,
		CreatingMatch			= 1,
		JoiningMatch			= 2,
		InMatch 				= 3,
		Error					= 4,
		Disconnected			= 5,
	};

	private const string k_matchName = "F1Match";
	private const uint k_matchSize = 8;
	private const bool k_matchAdvertise = true;
	private const string k_matchPassword = "";
    private const string k_publicClientAddress = "";
    private const string k_privateClientAddress = "";
    private const int k_eloScore = 1;
    private const int k_requestDomain = 0;
    private const int k_startPageNumber = 0;
    private const int k_resultPageSize = 10;
    private const bool k_ignorePrivate = false;
    private const int k_listenPort = 9000;

    private const float k_matchJoinTimeout = 7.5f;
    private const int k_maxReconnectionAttempts = 5;
    private const float k_reconnectionDeltaTime = 6f;

    private NetworkManager m_networkManager;
	private MatchmakingState m_state = MatchmakingState.None;
    private bool m_isHost = false;

    static F1NetworkManager m_instance = null;

    public static F1NetworkManager Instance { get { return m_instance; } }

    void Awake()
    {
        // While an instance is registered, later instances do not replace it.
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    void Start ()
    {
        // RequireComponent ensures the NetworkManager exists. It is cached here, so FindMatch and
        // CreateMatch need Start to have run.
        m_networkManager = GetComponent<NetworkManager>();
	}

    private void OnEnable()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the singleton.
        if (m_instance == this) m_instance = null;
    }

    // Update is called once per frame
    void Update ()
	{
		switch (m_state)
		{
			case MatchmakingState.None:
				break;
			case MatchmakingState.InMatch:
				UpdateMatchState();
				break;
			case MatchmakingState.Disconnected:
				break;
		}

        // Reconnection is checked outside the switch because a failed rejoin leaves the state at
        // Error or JoiningMatch rather than Disconnected.
        if(m_reconnectNow)
        {
            UpdateDisconnectedState();
        }
	}

	public static void Join()
	{
		if(m_instance != null) { m_instance.FindMatch(); }
	}

	public static void Leave ()
	{
        if(m_instance != null) { m_instance.LeaveMatch(); }
	}

	public static MatchmakingState GetState()
	{
        if(m_instance != null) { return m_instance.m_state; }
		return MatchmakingState.None;
	}

    public static void Disconnected()
    {
        if (m_instance != null)
        {
            m_instance.m_state = MatchmakingState.Disconnected;

            // Without auto-reconnect, the state stays Disconnected until Join is called.
            if (m_instance.m_autoReconnect)
            {
                m_instance.m_reconnectNow = true;
            }
        }
    }

    public static void UnlistMatch()
    {
        if (m_networkId != NetworkID.Invalid)
        {
            // Uses the id stored by OnMatchCreated, so this acts only on a host after a successful
            // create. It marks the match as no longer listed.
            NetworkManager.singleton.matchMaker.SetMatchAttributes(m_networkId, false, m_instance.m_domain, OnMatchUnlisted);
        }
    }

    private bool m_autoReconnect = false;
    private bool m_reconnectNow = false;
    private int m_reconnectionAttempts = 0;
    /// <summary>
    /// Starts at zero, so the first reconnection attempt happens on the first frame after
    /// Disconnected.
    /// </summary>
    private float m_nextReconnectionAttempt = 0;
    private float m_joinedMatchAt = 0f;
    private int m_domain;

    public static void AutoReconnect(bool state)
    {
        if (m_instance != null)
        {
            m_instance.m_autoReconnect = state;
        }
    }

    public static void SetDomain(int domain)
    {
        if (m_instance != null)
        {
            m_instance.m_domain = domain;
        }
    }

    private void FindMatch ()
	{
		m_state = MatchmakingState.LookingForMatch;

		m_networkManager.StartMatchMaker();
		// Asks for the first page of matches filtered by k_matchName in the current domain; the
		// result goes to OnMatchFound.
		NetworkManager.singleton.matchMaker.ListMatches(k_startPageNumber, k_resultPageSize, k_matchName, k_ignorePrivate, k_eloScore, m_domain, OnMatchFound);
	}

    private void CreateMatch ()
	{
		m_state = MatchmakingState.CreatingMatch;

		m_networkManager.StartMatchMaker();

		m_networkManager.matchMaker.CreateMatch(k_matchName, k_matchSize, k_matchAdvertise, k_matchPassword, k_publicClientAddress, k_privateClientAddress, k_eloScore, m_domain, OnMatchCreated);
	}

    private static NetworkID m_networkId = NetworkID.Invalid;

    private void JoinMatch(NetworkID networkId)
    {
		m_state = MatchmakingState.JoiningMatch;

		NetworkManager.singleton.matchMaker.JoinMatch(networkId, k_matchPassword, k_publicClientAddress, k_privateClientAddress, k_eloScore, m_domain, OnJoinedMatch);
	}

    static NetworkID m_lastMatchId = NetworkID.Invalid;

    private void LeaveMatch()
	{
		// When leaving after a disconnect, m_lastMatchId and the reconnect flags are kept, so
		// auto-reconnect can still rejoin the same match.
		if(m_state != MatchmakingState.Disconnected)
		{
            m_lastMatchId = NetworkID.Invalid;

            m_state = MatchmakingState.None;
            
            m_autoReconnect = false;
            m_reconnectNow = false;
		}

		if (m_isHost)
		{
            // Clearing the host's match id makes later UnlistMatch calls do nothing.
            m_networkId = NetworkID.Invalid;
            NetworkManager.singleton.StopHost();
        }
		else
		{
            NetworkManager.singleton.StopClient();
        }
	}

    private void EnteredMatch()
    {
        m_state = MatchmakingState.InMatch;

        // Unscaled time keeps the join timeout independent of Time.timeScale.
        m_joinedMatchAt = Time.unscaledTime;

        // Resetting the counter gives the next disconnect a fresh budget of
        // k_maxReconnectionAttempts tries.
        m_reconnectionAttempts = 0;

        m_reconnectNow = false;
    }

    private void UpdateMatchState()
	{
        // If no NetworkPlayer exists 7.5 s of real time after entering, the match is dropped.
        // Disconnected runs before Leave, so LeaveMatch keeps m_lastMatchId and auto-reconnect can
        // start. The state change also stops this check from running again.
        if (Time.unscaledTime > (m_joinedMatchAt + k_matchJoinTimeout)
            && NetworkPlayer.NumberOfPlayers < 1)
        {
            Disconnected();
            Leave();
            EventRouter.Global.RouteEvent(MultiplayerEventCode.TimeOut);
            return;
        }
    }

    private void UpdateDisconnectedState()
    {
        if (m_instance.m_autoReconnect && m_lastMatchId != NetworkID.Invalid)
        {
            if (Time.unscaledTime > m_nextReconnectionAttempt)
            {
                m_nextReconnectionAttempt = Time.unscaledTime + k_reconnectionDeltaTime;

                // The counter rises before the check, so five joins go out, one every 6 s. The
                // sixth due attempt (counter 6 > 5) gives up and forgets the match.
                m_reconnectionAttempts++;
                if (m_reconnectionAttempts > k_maxReconnectionAttempts)
                {
                    m_reconnectNow = false;
                    m_lastMatchId = NetworkID.Invalid;
                    EventRouter.Global.RouteEvent(MultiplayerEventCode.ExceededReconnectionAttempts);
                    return;
                }

                // Restarts the matchmaker if it is null. The join is sent only when a matchmaker
                // is then available.
                if (m_networkManager.matchMaker == null)
                {
                    m_networkManager.StartMatchMaker();
                }

                if (m_networkManager.matchMaker != null)
                {
                    JoinMatch(m_lastMatchId);
                }
            }
        }
    }

    private void OnMatchFound(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
    {
        if (!success)
        {
            m_state = MatchmakingState.Error;
            Debug.Log(extendedInfo);
            return;
        }

        if (matches.Count == 0)
        {
            Debug.Log("No matches found - creating a new one...");
            CreateMatch();
            return;
        }

        // Takes the last entry of the returned page, which holds at most k_resultPageSize = 10
        // matches, and remembers it as the match to rejoin.
        m_lastMatchId = matches[matches.Count-1].networkId;

            JoinMatch(m_lastMatchId);
    }

    private void OnRejoinMatch(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
    {
        if (!success)
        {
            m_state = MatchmakingState.Error;
            Debug.Log(extendedInfo);
            return;
        }

        // Rejoins only if the remembered match still appears in the listing.
        for (int i = 0; i < matches.Count; ++i)
        {
            if (matches[i].networkId == m_lastMatchId)
            {
                JoinMatch(m_lastMatchId);
            }
        }
    }

    private void OnMatchCreated(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (!success)
        {
            m_state = MatchmakingState.Error;
            Debug.Log(extendedInfo);
            return;
        }
        
        // m_isHost decides whether LeaveMatch calls StopHost or StopClient.
        m_isHost = true;

        m_networkId = matchInfo.networkId;

        // Listens on port 9000 and starts the host from the match info before entering InMatch.
        NetworkServer.Listen(matchInfo, k_listenPort);
        NetworkManager.singleton.StartHost(matchInfo);

        EnteredMatch();
    }

    private void OnJoinedMatch(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (!success)
        {
            m_state = MatchmakingState.Error;
            Debug.Log(extendedInfo);
            return;
        }

        m_isHost = false;

		NetworkManager.singleton.StartClient(matchInfo);
        
        EnteredMatch();
    }

    private static void OnMatchUnlisted(bool success, string extendedInfo)
    {
        if (!success)
        {
            Debug.Log(extendedInfo);
            return;
        }
    }
}
