// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: the hierarchy,
// SetActive with Awake/OnEnable/OnDisable, component lookups, coroutines and Invoke.
// A GameObject is either live (in the scene: gets messages) or an asset (a loaded prefab: never does).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_isAsset;
        bool m_activeSelf = true;
        Transform m_transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            m_isAsset = isAsset;
            m_transform = new Transform();
            Attach(m_transform);
            if (!isAsset)
            {
                EngineLoop.Register(this);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsLive
        {
            get { return !m_isAsset && !m_destroyed; }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            Lifecycle.ActiveChanged(this, wasActive);
        }

        internal void SetActiveSilently(bool value)
        {
            m_activeSelf = value;
        }

        void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return ReplaceTransform(new RectTransform());
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (IsLive && activeInHierarchy)
            {
                Lifecycle.Wake(c);
            }
            return c;
        }

        internal RectTransform ReplaceTransform(RectTransform rt)
        {
            Transform old = m_transform;
            rt.CopyFrom(old);
            m_components[m_components.IndexOf(old)] = rt;
            rt.m_gameObject = this;
            m_transform = rt;
            old.m_destroyed = true;
            return rt;
        }

        internal void RemoveComponent(Component c)
        {
            if (!m_components.Contains(c))
            {
                return;
            }
            Lifecycle.Kill(c, IsLive && activeInHierarchy);
            m_components.Remove(c);
        }

        internal void DestroyTree()
        {
            if (m_destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            if (IsLive && wasActive)
            {
                // Disabled first, as the whole tree leaves the scene.
                m_activeSelf = false;
                Lifecycle.ActiveChanged(this, true);
            }
            Lifecycle.DestroyTree(this);
            m_transform.DetachFromParent();
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in m_transform.m_children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// Finds an active live object by name, or by a path from a root object ("Root/Child").
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.LiveObjects)
            {
                if (go.m_transform.parent == null && go.activeInHierarchy)
                {
                    Transform found = go.name == name ? go.m_transform : go.m_transform.FindDeep(name);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool m_awoken;
        internal bool m_started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (m_awoken && m_gameObject != null && m_gameObject.IsLive && m_gameObject.activeInHierarchy)
                {
                    Messages.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_awoken && m_Enabled && !m_destroyed && m_gameObject.IsLive && m_gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }

        /// <summary>
        /// Calls the named method on this behaviour after a delay in scaled time.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            // Invoke runs here as a coroutine. StopAllCoroutines therefore cancels a pending
            // Invoke, and calling it on an inactive object logs the coroutine error. A method name
            // that is not found is skipped silently. In Unity, Invoke is kept apart from
            // coroutines: only CancelInvoke stops it, and a missing method is reported with an
            // error.
            StartCoroutine(InvokeAfter(methodName, time));
        }

        IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Messages.Send(this, methodName);
        }
    }
}
