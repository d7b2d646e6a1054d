/*
 * Drives the Network prefab through matchmaking and checks what each side sees. The constructor
 * subscribes each test to three multiplayer event codes and records every routed event as its code
 * and payload, so a test can assert the order of created, left and time-out events. HostAndJoin
 * boots the prefab and joins twice, returning the first local player, who hosts.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class NetworkTests : EngineTest
{
    /// <summary>
    /// Each entry is the code, a space and the payload; an event with no payload keeps the trailing
    /// space, as in "TimeOut ".
    /// </summary>
    readonly List<string> m_routed = new List<string>();
    readonly List<RouterSubscription> m_subscriptions = new List<RouterSubscription>();

    public NetworkTests()
    {
        foreach (MultiplayerEventCode code in new[] { MultiplayerEventCode.LocalPlayerCreated, MultiplayerEventCode.PlayerLeft, MultiplayerEventCode.TimeOut })
        {
            m_subscriptions.Add(EventRouter.Global.Subscribe((c, payload) => m_routed.Add(c + " " + payload), code));
        }
    }

    /// <summary>
    /// The Network prefab (with the track tester's race) and two joins: the first hosts, the second is
    /// another client of the hosted match.
    /// </summary>
    static NetworkPlayer HostAndJoin()
    {
        Assert.True(Host.Boot("Network"));
        Host.Execute("call NetworkManager Join");
        // LocalPlayer must be read between the joins, because after the second join it is the
        // guest.
        NetworkPlayer host = NetworkPlayer.LocalPlayer;
        Host.Execute("call NetworkManager Join");
        return host;
    }

    [Fact]
    public void AJoinWithNoMatchHostsOneAndTheNextJoinsItAsAnotherClient()
    {
        NetworkPlayer host = HostAndJoin();

        NetworkPlayer guest = NetworkPlayer.LocalPlayer;
        // Each created player's payload is its index in join order: 0 for the host, 1 for the
        // guest.
        Assert.Equal(new[] { "LocalPlayerCreated 0", "LocalPlayerCreated 1" }, m_routed);
        Assert.True(host.isServer);
        Assert.False(guest.isServer);
        Assert.Same(host, NetworkPlayer.GetOtherPlayer());
        Assert.Equal(F1NetworkManager.MatchmakingState.InMatch, F1NetworkManager.GetState());

        Host.Execute("call NetworkManager Leave");

        // The guest's leave is routed to the guest as "You"; afterwards only the host remains,
        // still at index 0.
        Assert.Equal("PlayerLeft You", m_routed[2]);
        Assert.Equal(1, NetworkPlayer.NumberOfPlayers);
        Assert.Same(host, NetworkPlayer.GetPlayer(0));
    }

    [Fact]
    public void ADuplicateManagerThatIsDestroyedLeavesTheFirstInCharge()
    {
        Assert.True(Host.Boot("Network"));
        F1NetworkManager manager = F1NetworkManager.Instance;
        // The copy is made and destroyed at once; the short wait lets the destroy run, and
        // Instance must still point at the first manager.
        UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(manager.gameObject));
        Host.Execute("wait 0.1");

        Assert.Same(manager, F1NetworkManager.Instance);
    }

    [Fact]
    public void ADrivingStyleTapReachesThatPlayerCarAloneThroughCommandAndRpc()
    {
        HostAndJoin();
        AICar first = RaceManager.GetLocalPlayerCar(0);
        AICar second = RaceManager.GetLocalPlayerCar(1);
        // Keeps every car except the two player cars with its style before the taps, to show the
        // taps changed nothing else.
        Dictionary<AICar, EDrivingStyle> others = Enumerable.Range(0, RaceManager.Track.NumCars).Select(RaceManager.Track.GetCar)
            .Where(c => c != first && c != second).ToDictionary(c => c, c => c.CurrentDrivingStyle);

        // The digit picks the driver: Attack1 goes to the first player car and Conserve2 to the
        // second.
        Host.Execute("tap Attack1");
        Host.Execute("tap Conserve2");

        Assert.Equal(EDrivingStyle.Attack, first.CurrentDrivingStyle);
        Assert.Equal(EDrivingStyle.Conserve, second.CurrentDrivingStyle);
        Assert.All(others, other => Assert.Equal(other.Value, other.Key.CurrentDrivingStyle));
    }

    [Fact]
    public void QualifyingDataArrivesThroughTheSyncVarHook()
    {
        HostAndJoin();
        NetworkPlayer guest = NetworkPlayer.LocalPlayer;
        int changes = 0;
        guest.QualifyDataChange.AddListener(() => changes++);
        NetworkPlayer.QualifyData data = new NetworkPlayer.QualifyData
        {
            Driver1 = new NetworkPlayer.QualifyDriverData { Guid = "driver-a", Level = 300, LapTime = 81.25f, TyreType = ETyreType.Hard },
            Driver2 = new NetworkPlayer.QualifyDriverData { Guid = "driver-b", Level = 2, LapTime = 83.5f, TyreType = ETyreType.Soft }
        };

        // The command alone fires no change; the listener runs only after one step of the engine
        // loop.
        guest.CmdSetQualifyData(data);
        Assert.Equal(0, changes);
        UnityEngine.EngineLoop.Step();

        Assert.Equal(1, changes);
        // Player 1 as the host sees it holds equal data, including the level of 300 and the
        // fractional lap times.
        Assert.Equal(data, NetworkPlayer.GetPlayer(1).QualifyingData);
    }

    [Fact]
    public void AJoinWhereNoPlayerAppearsTimesOutAndLeaves()
    {
        // A prefab in which no player appears after the join, although matchmaking reports
        // InMatch.
        Assert.True(Host.Boot("Tests/NetworkNoPlayer"));
        Host.Execute("call NetworkManager Join");
        Assert.Equal(F1NetworkManager.MatchmakingState.InMatch, F1NetworkManager.GetState());

        // Nothing is routed at 7 seconds but a time-out is routed by 7.5, so the timeout falls
        // between the two waits and leaves the state Disconnected.
        Host.Execute("wait 7");
        Assert.Empty(m_routed);
        Host.Execute("wait 0.5");

        Assert.Equal(new[] { "TimeOut " }, m_routed);
        Assert.Equal(F1NetworkManager.MatchmakingState.Disconnected, F1NetworkManager.GetState());
    }
}
