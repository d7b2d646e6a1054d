// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent calls (a target
// object, a public method name and an optional argument, as a prefab's inspector would hold them).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// One call set up in a prefab: the argument is JSON text, or an object reference.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
        public Object objectArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (!target)
            {
                return;
            }
            // Each public instance method of that name is tried in turn, and the first that fits
            // is called; Unity picks one overload from the call mode and argument type stored with
            // the call.
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 && argument == null && objectArgument == null)
                {
                    m.Invoke(target, null);
                    return;
                }
                if (ps.Length == 1 && (argument != null || objectArgument != null))
                {
                    m.Invoke(target, new[] { objectArgument ? objectArgument : AssetLoader.ConvertJson(argument, ps[0].ParameterType) });
                    return;
                }
                if (ps.Length == eventArgs.Length && argument == null && objectArgument == null
                    && ps.Select(p => p.ParameterType).SequenceEqual(eventArgs.Select(a => a.GetType())))
                {
                    m.Invoke(target, eventArgs);
                    return;
                }
            }
            Debug.LogError("No method " + method + " to call on " + target);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke(args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            // Only the first matching copy is removed here, so a listener added twice still runs
            // once; Unity removes every matching entry.
            m_listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in m_listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in m_listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
