// Stand-in for Unity's UNet high-level API, for now at the level the game compiles against: the
// network manager and its matchmaker keep their state, and the UNet attributes exist. There is no
// network headless: the matchmaking service can't be reached, so every request answers "failed"
// on the next frame, and nothing listens.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
        public bool isServer { get; internal set; }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }
    }

    public class NetworkClient
    {
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public NetworkMatch matchMaker;

        void Awake()
        {
            singleton = this;
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null)
            {
                matchMaker = gameObject.AddComponent<NetworkMatch>();
            }
        }

        public virtual NetworkClient StartHost(MatchInfo info)
        {
            return new NetworkClient();
        }

        public NetworkClient StartClient(MatchInfo info)
        {
            return new NetworkClient();
        }

        public void StopHost()
        {
            StopClient();
        }

        /// <summary>
        /// Stopping the client shuts the matchmaker down too.
        /// </summary>
        public void StopClient()
        {
            if (matchMaker != null)
            {
                Destroy(matchMaker);
                matchMaker = null;
            }
        }
    }

    public static class NetworkServer
    {
        /// <summary>
        /// There is no transport headless, so nothing can listen.
        /// </summary>
        public static bool Listen(MatchInfo matchInfo, int listenPort)
        {
            return false;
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

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);

        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        const string k_unreachable = "The matchmaking service can't be reached.";

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            return StartCoroutine(Fail(() => callback(false, k_unreachable, null)));
        }

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return StartCoroutine(Fail(() => callback(false, k_unreachable, null)));
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return StartCoroutine(Fail(() => callback(false, k_unreachable, null)));
        }

        public Coroutine SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            return StartCoroutine(Fail(() => callback(false, k_unreachable)));
        }

        /// <summary>
        /// A request answers on a later frame, as a web request would.
        /// </summary>
        IEnumerator Fail(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
