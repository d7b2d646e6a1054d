// Stand-in for Unity's UNet high-level API, as a loopback inside the process: the matchmaker's list of
// matches, one server listening at the port the game gives, and the clients that connect to it, each
// getting a player spawned from the manager's player prefab. Server and clients share one scene, so a
// player object is the server's and every client's at once, as a host's own player is in UNet; it holds
// its owner's view (isLocalPlayer, isServer). Without UNet's weaver the game's [Command] and [ClientRpc]
// methods are plain calls, so they run on that shared object. SyncVars travel as bytes: each frame the
// server writes every [SyncVar] field with NetworkWriter (structs through the game's GeneratedNetworkCode),
// and one that changed is read back with NetworkReader and handed to its hook, or set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        readonly Dictionary<FieldInfo, byte[]> m_sent = new Dictionary<FieldInfo, byte[]>();

        public bool isLocalPlayer { get; internal set; }
        public bool isServer { get; internal set; }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }

        /// <summary>
        /// Sends the SyncVars that changed since the last send. The first send goes with the spawn and
        /// calls no hook.
        /// </summary>
        internal void SendSyncVars()
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                SyncVarAttribute sync = field.GetCustomAttribute<SyncVarAttribute>();
                if (sync == null)
                {
                    continue;
                }
                NetworkWriter writer = new NetworkWriter();
                Write(writer, field.FieldType, field.GetValue(this));
                byte[] bytes = writer.ToArray();
                bool spawned = m_sent.TryGetValue(field, out byte[] last);
                if (spawned && last.SequenceEqual(bytes))
                {
                    continue;
                }
                m_sent[field] = bytes;
                if (!spawned)
                {
                    continue;
                }
                object value = Read(new NetworkReader(bytes), field.FieldType);
                if (sync.hook != null)
                {
                    GetType().GetMethod(sync.hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, new[] { value });
                }
                else
                {
                    field.SetValue(this, value);
                }
            }
        }

        static void Write(NetworkWriter writer, Type type, object value)
        {
            if (type == typeof(string))
            {
                writer.Write((string)value);
            }
            else if (type == typeof(int))
            {
                writer.Write((int)value);
            }
            else
            {
                Generated(type, "_Write").Invoke(null, new[] { writer, value });
            }
        }

        static object Read(NetworkReader reader, Type type)
        {
            if (type == typeof(string))
            {
                return reader.ReadString();
            }
            if (type == typeof(int))
            {
                return reader.ReadInt32();
            }
            return Generated(type, "_Read").Invoke(null, new object[] { reader });
        }

        /// <summary>
        /// The weaver's reader or writer of a struct, named after the struct and the class declaring it.
        /// </summary>
        static MethodInfo Generated(Type type, string prefix)
        {
            return type.Assembly.GetType("Unity.GeneratedNetworkCode").GetMethod(prefix + type.Name + "_" + type.DeclaringType.Name);
        }
    }

    public class NetworkClient
    {
        internal GameObject m_player;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public NetworkMatch matchMaker;
        public GameObject playerPrefab;

        NetworkClient m_client;

        void Awake()
        {
            singleton = this;
        }

        void Update()
        {
            NetworkServer.SendSyncVars();
        }

        /// <summary>
        /// The process's networking ends with its manager.
        /// </summary>
        void OnDestroy()
        {
            StopHost();
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null)
            {
                matchMaker = gameObject.AddComponent<NetworkMatch>();
            }
        }

        /// <summary>
        /// A client of the server listening for the match, the host's own.
        /// </summary>
        public virtual NetworkClient StartHost(MatchInfo info)
        {
            m_client = new NetworkClient { m_player = NetworkServer.AddPlayer(info.networkId, playerPrefab, true) };
            return m_client;
        }

        /// <summary>
        /// Another client of the match; the one before it (the host's own, when hosting) keeps running.
        /// </summary>
        public NetworkClient StartClient(MatchInfo info)
        {
            m_client = new NetworkClient { m_player = NetworkServer.AddPlayer(info.networkId, playerPrefab, false) };
            return m_client;
        }

        public void StopHost()
        {
            NetworkServer.Shutdown();
            StopClient();
        }

        /// <summary>
        /// The last client started leaves, and the matchmaker shuts down.
        /// </summary>
        public void StopClient()
        {
            if (m_client != null)
            {
                NetworkServer.RemovePlayer(m_client.m_player);
                m_client = null;
            }
            if (matchMaker != null)
            {
                Destroy(matchMaker);
                matchMaker = null;
            }
        }
    }

    public static class NetworkServer
    {
        static readonly List<GameObject> s_players = new List<GameObject>();
        static NetworkID s_matchId = NetworkID.Invalid;
        static int s_port;

        /// <summary>
        /// Listens on the loopback at the port for the match's clients; false when the port is taken.
        /// </summary>
        public static bool Listen(MatchInfo matchInfo, int listenPort)
        {
            if (s_port != 0)
            {
                return false;
            }
            s_matchId = matchInfo.networkId;
            s_port = listenPort;
            return true;
        }

        /// <summary>
        /// A client connects: the server spawns its player, which is the client's local player. Nothing
        /// spawns when no server listens for that match or there is no player prefab.
        /// </summary>
        internal static GameObject AddPlayer(NetworkID matchId, GameObject prefab, bool host)
        {
            if (s_port == 0 || matchId != s_matchId)
            {
                return null;
            }
            if (prefab == null)
            {
                Debug.LogError("The NetworkManager has no player prefab to spawn.");
                return null;
            }
            GameObject player = Object.Instantiate(prefab);
            s_players.Add(player);
            NetworkBehaviour[] behaviours = player.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in behaviours)
            {
                b.isServer = host;
                b.isLocalPlayer = true;
                b.SendSyncVars();
                b.OnStartClient();
                b.OnStartLocalPlayer();
            }
            return player;
        }

        internal static void RemovePlayer(GameObject player)
        {
            s_players.Remove(player);
            Object.Destroy(player);
        }

        /// <summary>
        /// Stops listening: every player goes, and the match with its host.
        /// </summary>
        internal static void Shutdown()
        {
            foreach (GameObject player in s_players)
            {
                Object.Destroy(player);
            }
            s_players.Clear();
            NetworkMatch.Drop(s_matchId);
            s_matchId = NetworkID.Invalid;
            s_port = 0;
        }

        internal static void SendSyncVars()
        {
            s_players.RemoveAll(p => !p);
            foreach (GameObject player in s_players)
            {
                foreach (NetworkBehaviour b in player.GetComponents<NetworkBehaviour>())
                {
                    b.SendSyncVars();
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }
}

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public NetworkID networkId { get; set; }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; set; }
    }

    /// <summary>
    /// The matchmaker: one list of matches for the process, as the service keeps it; each request is
    /// answered on the next frame, as a web request would be.
    /// </summary>
    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);

        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        class Listing
        {
            public NetworkID m_id;
            public string m_name;
            public int m_domain;
            public bool m_listed;
        }

        static readonly List<Listing> s_matches = new List<Listing>();
        static ulong s_lastId;

        /// <summary>
        /// The listed matches of the domain whose names hold the filter, first page only.
        /// </summary>
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            return StartCoroutine(Answer(() => callback(true, "", s_matches
                .Where(m => m.m_listed && m.m_domain == requestDomain && m.m_name.Contains(matchNameFilter))
                .Take(resultPageSize).Select(m => new MatchInfoSnapshot { networkId = m.m_id }).ToList())));
        }

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return StartCoroutine(Answer(() =>
            {
                Listing match = new Listing { m_id = (NetworkID)(++s_lastId), m_name = matchName, m_domain = requestDomain, m_listed = matchAdvertise };
                s_matches.Add(match);
                callback(true, "", new MatchInfo { networkId = match.m_id });
            }));
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return StartCoroutine(Answer(() =>
            {
                bool found = s_matches.Any(m => m.m_id == netId);
                callback(found, found ? "" : "The match has ended.", found ? new MatchInfo { networkId = netId } : null);
            }));
        }

        public Coroutine SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            return StartCoroutine(Answer(() =>
            {
                Listing match = s_matches.FirstOrDefault(m => m.m_id == networkId);
                if (match != null)
                {
                    match.m_listed = isListed;
                }
                callback(match != null, match != null ? "" : "The match has ended.");
            }));
        }

        internal static void Drop(NetworkID id)
        {
            s_matches.RemoveAll(m => m.m_id == id);
        }

        IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
