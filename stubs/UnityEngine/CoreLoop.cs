// Stand-in for Unity's player loop, Time, coroutines and yield instructions. The host calls
// EngineLoop.Step() once a frame; each frame advances a fixed simulated time of 1/30 s (scaled by
// Time.timeScale for scaled time), so runs are fast and repeatable. Messages (Awake, OnEnable, Start,
// FixedUpdate, Update, OnDisable, OnDestroy, OnApplicationFocus) are found by reflection, most being private.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public const float k_frameTime = 1f / 30f;

        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }

        public static float realtimeSinceStartup
        {
            // Here the value is the simulated unscaled time, which grows by exactly 1/30 s per
            // Step. Unity reads the wall clock instead. As a result, WaitForSecondsRealtime here
            // counts frames and not real time.
            get { return unscaledTime; }
        }
    }

    /// <summary>
    /// The host's side of the player loop: one call to Step runs one frame.
    /// </summary>
    public static class EngineLoop
    {
        static readonly List<GameObject> s_liveObjects = new List<GameObject>();
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static bool s_endOfFrame;

        internal static IEnumerable<GameObject> LiveObjects
        {
            get { return s_liveObjects.ToArray(); }
        }

        internal static void Register(GameObject go)
        {
            s_liveObjects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            s_liveObjects.Remove(go);
        }

        internal static void RegisterBehaviour(Behaviour b)
        {
            s_behaviours.Add(b);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_destroyQueue.Contains(obj))
            {
                s_destroyQueue.Add(obj);
            }
        }

        /// <summary>
        /// Every live root object, for the host to walk.
        /// </summary>
        public static GameObject[] RootObjects()
        {
            return s_liveObjects.Where(go => go.transform.parent == null).ToArray();
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = Time.k_frameTime;
            Time.deltaTime = Time.k_frameTime * Time.timeScale;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.time += Time.deltaTime;

            StartPending();
            // FixedUpdate runs exactly once per Step, and Time.deltaTime inside it is the frame's
            // scaled step. In Unity, FixedUpdate runs zero or more times per frame on its own
            // fixed timestep, and deltaTime inside it returns that fixed timestep.
            SendToBehaviours("FixedUpdate");
            SendToBehaviours("Update");
            ResumeCoroutines(false);
            s_endOfFrame = true;
            ResumeCoroutines(true);
            s_endOfFrame = false;

            Object[] queued = s_destroyQueue.ToArray();
            s_destroyQueue.Clear();
            foreach (Object obj in queued)
            {
                Object.DestroyImmediate(obj);
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void RunSeconds(float seconds)
        {
            Run(Mathf.CeilToInt(seconds / Time.k_frameTime));
        }

        /// <summary>
        /// Presses the mouse at the origin, moves it by the offset and lets go, a frame each, as a
        /// finger dragging across the screen does.
        /// </summary>
        public static void Drag(Vector2 offset)
        {
            Input.SetMouse(true, true, false, Vector3.zero);
            Step();
            Input.SetMouse(false, true, false, offset);
            Step();
            Input.SetMouse(false, false, true, offset);
            Step();
            Input.SetMouse(false, false, false, offset);
        }

        /// <summary>
        /// Sends OnApplicationFocus to every live component, as the device does.
        /// </summary>
        public static void SendApplicationFocus(bool focus)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.isActiveAndEnabled)
                {
                    Messages.Send(b, "OnApplicationFocus", focus);
                }
            }
        }

        /// <summary>
        /// Ends the scene: every live object is destroyed and the loaded assets are forgotten.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in RootObjects())
            {
                Object.DestroyImmediate(go);
            }
            s_liveObjects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            Resources.ClearCache();
            Time.timeScale = 1f;
        }

        static void StartPending()
        {
            // Started behaviours may add more; those start in the same pass.
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                Behaviour b = s_behaviours[i];
                if (!b.m_started && b.isActiveAndEnabled)
                {
                    b.m_started = true;
                    Messages.Send(b, "Start");
                }
            }
        }

        static void SendToBehaviours(string message)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.m_started && b.isActiveAndEnabled)
                {
                    Messages.Send(b, message);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            if (!owner.isActiveAndEnabled && !(owner.m_awoken && owner.gameObject.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.m_done = true;
                return co;
            }
            s_coroutines.Add(co);
            co.MoveNext();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (co.m_owner == owner)
                {
                    co.m_stopped = true;
                }
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co.m_done && !co.m_stopped && co.m_waitsForEndOfFrame == endOfFrame && co.m_startFrame < Time.frameCount && co.IsReady())
                {
                    co.MoveNext();
                }
            }
            s_coroutines.RemoveAll(co => co.m_done || co.m_stopped);
        }

        internal static bool IsEndOfFrame
        {
            get { return s_endOfFrame; }
        }
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;

        public WaitForSecondsRealtime(float time)
        {
            m_until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_until; }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators, so nested coroutines run inside it.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_waitingOn;
        float m_waitUntil;
        internal int m_startFrame;
        internal bool m_waitsForEndOfFrame;
        internal bool m_done;
        internal bool m_stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal bool IsReady()
        {
            if (!m_owner || !m_owner.gameObject.activeInHierarchy)
            {
                m_stopped = true;
                return false;
            }
            switch (m_waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= m_waitUntil;
                case Coroutine nested:
                    return nested.m_done || nested.m_stopped;
                case AsyncOperation op:
                    return op.isDone;
                case IEnumerator custom:
                    return !custom.MoveNext();
            }
            return true;
        }

        internal void MoveNext()
        {
            m_waitingOn = null;
            m_waitsForEndOfFrame = false;
            m_startFrame = Time.frameCount;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_done = true;
                    return;
                }
                if (m_stopped)
                {
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_waitingOn = yielded;
                if (yielded is WaitForSeconds wait)
                {
                    m_waitUntil = Time.time + wait.m_seconds;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    // Resumes at the end of this frame, or of the next when already there.
                    m_waitsForEndOfFrame = true;
                    m_startFrame = EngineLoop.IsEndOfFrame ? Time.frameCount : Time.frameCount - 1;
                }
                return;
            }
            m_done = true;
        }
    }

    /// <summary>
    /// Unity messages found by reflection: the most derived declaration runs, whatever its access.
    /// </summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Find(Type type, string name, int parameterCount)
        {
            if (s_cache.TryGetValue((type, name, parameterCount), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethod);
            }
            s_cache[(type, name, parameterCount)] = found;
            return found;
        }

        internal static void Send(object target, string name)
        {
            Invoke(target, Find(target.GetType(), name, 0), null);
        }

        internal static void Send(object target, string name, object argument)
        {
            Invoke(target, Find(target.GetType(), name, 1), new[] { argument });
        }

        static void Invoke(object target, MethodInfo m, object[] arguments)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    /// <summary>
    /// Awake, OnEnable, OnDisable and OnDestroy as objects come alive, change activity or go.
    /// </summary>
    internal static class Lifecycle
    {
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (!go.IsLive || wasActive == isActive)
            {
                return;
            }
            if (isActive)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Wake(c);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is Behaviour b && b.m_awoken && b.enabled && !b.m_destroyed)
                {
                    Messages.Send(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Awake once, then OnEnable when enabled; Start waits for the next Update pass.
        /// </summary>
        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.m_destroyed)
            {
                return;
            }
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                EngineLoop.RegisterBehaviour(b);
                Messages.Send(b, "Awake");
            }
            if (b.enabled && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                Messages.Send(b, "OnEnable");
            }
        }

        internal static void Kill(Component c, bool wasActive)
        {
            if (c is Behaviour b && b.m_awoken && !b.m_destroyed)
            {
                if (wasActive && b.enabled)
                {
                    Messages.Send(b, "OnDisable");
                }
                Messages.Send(b, "OnDestroy");
            }
            c.m_destroyed = true;
        }

        internal static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.m_components.ToArray())
            {
                Kill(c, false);
            }
            go.m_destroyed = true;
            EngineLoop.Unregister(go);
        }
    }
}
