// Stand-in for the maker's EventRouter: synchronous routing of enum-coded events to subscribers.
// The router holds its subscriptions weakly: a subscription lives while its token is referenced
// and not disposed, and one whose handler belongs to a destroyed Unity object is dropped.
using System;
using System.Collections.Generic;

public sealed class RouterSubscription : IDisposable
{
    internal readonly Delegate m_handler;
    internal readonly Action<Enum, object> m_call;
    internal bool m_disposed;

    internal RouterSubscription(Delegate handler, Action<Enum, object> call)
    {
        m_handler = handler;
        m_call = call;
    }

    internal bool IsLive
    {
        get
        {
            // A destroyed Unity object compares equal to null.
            UnityEngine.Object owner = m_handler.Target as UnityEngine.Object;
            bool ownerDestroyed = !ReferenceEquals(owner, null) && owner == null;
            return !m_disposed && !ownerDestroyed;
        }
    }

    public void Dispose()
    {
        m_disposed = true;
    }
}

public sealed class EventRouter
{
    public delegate void Handler0();
    public delegate void Handler1(object payload);
    public delegate void Handler2(Enum eventCode, object payload);

    // Keyed by the boxed enum, so equal values of different enum types stay apart.
    readonly Dictionary<Enum, List<WeakReference<RouterSubscription>>> m_subscriptions = new Dictionary<Enum, List<WeakReference<RouterSubscription>>>();

    public static EventRouter Global { get; } = new EventRouter();

    public RouterSubscription Subscribe(Handler0 handler, Enum eventCode)
    {
        return Add(eventCode, new RouterSubscription(handler, (code, payload) => handler()));
    }

    public RouterSubscription Subscribe(Handler1 handler, Enum eventCode)
    {
        return Add(eventCode, new RouterSubscription(handler, (code, payload) => handler(payload)));
    }

    public RouterSubscription Subscribe(Handler2 handler, Enum eventCode)
    {
        return Add(eventCode, new RouterSubscription(handler, (code, payload) => handler(code, payload)));
    }

    /// <summary>
    /// No argument gives a null payload, one argument is passed as it is, and more are passed as the
    /// object[]. Subscribers run in order over a snapshot; one disposed meanwhile is skipped.
    /// </summary>
    public void RouteEvent(Enum eventCode, params object[] args)
    {
        object payload = args == null || args.Length == 0 ? null : args.Length == 1 ? args[0] : args;
        foreach (RouterSubscription subscription in LiveSubscriptions(eventCode))
        {
            if (subscription.IsLive)
            {
                subscription.m_call(eventCode, payload);
            }
        }
    }

    RouterSubscription Add(Enum eventCode, RouterSubscription subscription)
    {
        LiveSubscriptions(eventCode);
        m_subscriptions[eventCode].Add(new WeakReference<RouterSubscription>(subscription));
        return subscription;
    }

    /// <summary>
    /// Drops the dead subscriptions of the code and returns the live ones.
    /// </summary>
    List<RouterSubscription> LiveSubscriptions(Enum eventCode)
    {
        List<WeakReference<RouterSubscription>> list;
        if (!m_subscriptions.TryGetValue(eventCode, out list))
        {
            list = new List<WeakReference<RouterSubscription>>();
            m_subscriptions[eventCode] = list;
        }

        List<RouterSubscription> live = new List<RouterSubscription>();
        list.RemoveAll(reference =>
        {
            RouterSubscription subscription;
            if (reference.TryGetTarget(out subscription) && subscription.IsLive)
            {
                live.Add(subscription);
                return false;
            }
            return true;
        });
        return live;
    }
}
