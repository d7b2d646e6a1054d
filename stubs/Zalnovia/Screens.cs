// Stand-in for the maker's screen system: the screen, popup and overlay base classes, the screen
// manager that loads their prefabs from Resources (Screens/, Popups/, Overlays/) under one UI root and
// runs their transitions, the per-screen ScreenResource settings and the popup settings asset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The base of every screen, popup and overlay. Subscriptions added to m_eventSubscriptions are
/// released when it starts to transition out, or is destroyed.
/// </summary>
public class ZalnoviaScreenBase : MonoBehaviour, IScreenEventListener, IScreenTransitionListener
{
    protected List<RouterSubscription> m_eventSubscriptions = new List<RouterSubscription>();

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
        ReleaseSubscriptions();
    }

    public virtual void RefreshContent(object payload)
    {
    }

    public virtual void OnWillTransitionIn()
    {
    }

    public virtual void OnHasTransitionedIn()
    {
    }

    public virtual void OnWillTransitionOut()
    {
        ReleaseSubscriptions();
    }

    public virtual void OnHasTransitionedOut()
    {
    }

    public virtual void Open()
    {
    }

    /// <summary>
    /// Closes this popup or overlay before returning; a screen stays.
    /// </summary>
    public virtual void Close()
    {
        ZalnoviaScreenManager.Instance.Close(this);
    }

    /// <summary>
    /// Runs the back action of this screen's ScreenResource (Default without one): Default goes to the
    /// previous screen from a screen and closes a popup or overlay.
    /// </summary>
    public virtual void OnBackButton()
    {
        ScreenResource resource = GetComponent<ScreenResource>();
        switch (resource != null ? resource.BackAction : BackActionType.Default)
        {
            case BackActionType.Default:
                if (this == ZalnoviaScreenManager.CurrentScreen)
                {
                    ZalnoviaScreenManager.Instance.GoToPreviousScreen();
                }
                else
                {
                    Close();
                }
                break;
            case BackActionType.PreviousScreen:
                ZalnoviaScreenManager.Instance.GoToPreviousScreen();
                break;
            case BackActionType.Close:
                Close();
                break;
        }
    }

    public virtual void Confirm(GameObject source = null)
    {
        Close();
    }

    public virtual void Cancel(GameObject source = null)
    {
        Close();
    }

    public virtual void Prev(GameObject source = null)
    {
    }

    public virtual void Next(GameObject source = null)
    {
    }

    public virtual void GoToScreen(ScreenNames target, GameObject source = null)
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, target);
    }

    public virtual void OpenPopup(PopupNames target, GameObject source = null)
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, target);
    }

    public virtual void Select(int index, GameObject source = null)
    {
    }

    public virtual void Deselect(int index, GameObject source = null)
    {
    }

    /// <summary>
    /// Opens the overlay on the current screen. The flag is always false in the game and is not used.
    /// </summary>
    public void OpenOverlay(OverlayNames overlay, bool flag)
    {
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenOverlay, overlay);
    }

    void ReleaseSubscriptions()
    {
        foreach (RouterSubscription subscription in m_eventSubscriptions)
        {
            subscription.Dispose();
        }
        m_eventSubscriptions.Clear();
    }
}

public class ZalnoviaPopupData : ZalnoviaScreenData
{
    public LocalisationKeys m_title;
    public LocalisationKeys m_body;

    public ZalnoviaPopupData(LocalisationKeys title, LocalisationKeys body)
    {
        m_title = title;
        m_body = body;
    }
}

public class ZalnoviaPopupBase<T> : ZalnoviaScreenBase<T>
    where T : ZalnoviaPopupData
{
}

/// <summary>
/// The settings on a screen, popup or overlay prefab's root: the overlays the screen shows and what
/// its back button does.
/// </summary>
public class ScreenResource : MonoBehaviour
{
    public enum ABGroup
    {
        A,
        B
    }

    [SerializeField]
    OverlayNames[] m_overlays = new OverlayNames[0];
    [SerializeField]
    BackActionType m_backAction = BackActionType.Default;

    public OverlayNames[] Overlays
    {
        get { return m_overlays; }
    }

    public BackActionType BackAction
    {
        get { return m_backAction; }
    }
}

/// <summary>
/// The framework's screen names, whose values are the game's ScreenNames values; the game names
/// only NULL, no screen.
/// </summary>
public enum ZalnoviaUIScreenNames
{
    NULL = 0
}

/// <summary>
/// Shows one screen at a time, with its overlays and any popups over it. It follows the
/// ZalnoviaUIEventCode events; navigation asked for while a transition runs waits for it to end.
/// </summary>
public class ZalnoviaScreenManager : MonoBehaviour
{
    [SerializeField]
    ScreenResource.ABGroup m_abTestingGroup = ScreenResource.ABGroup.A;

    Transform m_root;
    readonly List<RouterSubscription> m_subscriptions = new List<RouterSubscription>();
    // Every view loaded so far, by its ScreenNames, PopupNames or OverlayNames value.
    readonly Dictionary<Enum, ZalnoviaScreenBase> m_loaded = new Dictionary<Enum, ZalnoviaScreenBase>();
    readonly List<ScreenNames> m_history = new List<ScreenNames>();
    readonly List<PopupNames> m_popups = new List<PopupNames>();
    readonly List<OverlayNames> m_overlays = new List<OverlayNames>();
    readonly Queue<Action> m_pending = new Queue<Action>();
    ScreenNames m_currentName;
    ZalnoviaScreenBase m_current;
    bool m_busy;

    public static ZalnoviaScreenManager Instance { get; private set; }

    public static ScreenResource.ABGroup ABTestingGroup
    {
        get { return Instance != null ? Instance.m_abTestingGroup : ScreenResource.ABGroup.A; }
        set { Instance.m_abTestingGroup = value; }
    }

    public static ZalnoviaScreenBase CurrentScreen
    {
        get { return Instance.m_current; }
    }

    public static IEnumerable<ZalnoviaScreenBase> OpenPopups
    {
        get { return Instance.m_popups.Select(p => Instance.m_loaded[p]).ToArray(); }
    }

    public static IEnumerable<ZalnoviaScreenBase> OpenOverlays
    {
        get { return Instance.m_overlays.Select(o => Instance.m_loaded[o]).ToArray(); }
    }

    public static void OpenPopup(PopupNames popup, object payload = null)
    {
        Instance.Run(() => Instance.DoOpenPopup(popup, payload));
    }

    public static void ClosePopup(PopupNames popup)
    {
        Instance.Run(() => Instance.DoClosePopup(popup));
    }

    public bool IsPopupOpen(PopupNames popup)
    {
        return m_popups.Contains(popup);
    }

    void Awake()
    {
        Instance = this;
        m_root = new GameObject("UI").transform;
        m_root.SetParent(transform, false);

        ZalnoviaUIEventCode[] codes =
        {
            ZalnoviaUIEventCode.GoToScreen, ZalnoviaUIEventCode.OpenPopup, ZalnoviaUIEventCode.ClosePopup,
            ZalnoviaUIEventCode.OpenOverlay, ZalnoviaUIEventCode.CloseOverlay, ZalnoviaUIEventCode.RefreshContent,
            ZalnoviaUIEventCode.Back
        };
        foreach (ZalnoviaUIEventCode code in codes)
        {
            m_subscriptions.Add(EventRouter.Global.Subscribe(OnUIEvent, code));
        }
    }

    void OnDestroy()
    {
        foreach (RouterSubscription subscription in m_subscriptions)
        {
            subscription.Dispose();
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// A payload is the target alone, or an object[] of the target and the data for its RefreshContent.
    /// </summary>
    void OnUIEvent(Enum eventCode, object payload)
    {
        object[] args = payload as object[];
        object target = args != null ? args[0] : payload;
        object data = args != null && args.Length > 1 ? args[1] : null;

        switch ((ZalnoviaUIEventCode)eventCode)
        {
            case ZalnoviaUIEventCode.GoToScreen:
                // ScreenNames or ZalnoviaUIScreenNames: both share their values.
                Run(() => DoGoToScreen((ScreenNames)Convert.ToInt32(target), data, true));
                break;
            case ZalnoviaUIEventCode.OpenPopup:
                Run(() => DoOpenPopup((PopupNames)target, data));
                break;
            case ZalnoviaUIEventCode.ClosePopup:
                Run(() => DoClosePopup((PopupNames)target));
                break;
            case ZalnoviaUIEventCode.OpenOverlay:
                Run(() => DoOpenOverlay((OverlayNames)target));
                break;
            case ZalnoviaUIEventCode.CloseOverlay:
                Run(() => DoCloseOverlay((OverlayNames)target));
                break;
            case ZalnoviaUIEventCode.RefreshContent:
                Run(() => Top().RefreshContent(payload));
                break;
            case ZalnoviaUIEventCode.Back:
                Run(() => Top().OnBackButton());
                break;
        }
    }

    internal void Close(ZalnoviaScreenBase view)
    {
        Run(() =>
        {
            foreach (PopupNames popup in m_popups)
            {
                if (m_loaded[popup] == view)
                {
                    DoClosePopup(popup);
                    return;
                }
            }
            foreach (OverlayNames overlay in m_overlays)
            {
                if (m_loaded[overlay] == view)
                {
                    DoCloseOverlay(overlay);
                    return;
                }
            }
        });
    }

    internal void GoToPreviousScreen()
    {
        Run(() =>
        {
            if (m_history.Count > 0)
            {
                ScreenNames previous = m_history[m_history.Count - 1];
                m_history.RemoveAt(m_history.Count - 1);
                DoGoToScreen(previous, null, false);
            }
        });
    }

    /// <summary>
    /// Runs the step now, or after the step already running, in the order asked for.
    /// </summary>
    void Run(Action step)
    {
        m_pending.Enqueue(step);
        if (m_busy)
        {
            return;
        }
        m_busy = true;
        try
        {
            while (m_pending.Count > 0)
            {
                m_pending.Dequeue()();
            }
        }
        finally
        {
            // After a step throws, the steps queued behind it are dropped.
            m_pending.Clear();
            m_busy = false;
        }
    }

    ZalnoviaScreenBase Top()
    {
        return m_popups.Count > 0 ? m_loaded[m_popups[m_popups.Count - 1]] : m_current;
    }

    /// <summary>
    /// The view's instance, made from Resources/folder/name (name_B first in group B) the first time.
    /// </summary>
    ZalnoviaScreenBase Load(string folder, Enum name)
    {
        ZalnoviaScreenBase view;
        if (!m_loaded.TryGetValue(name, out view))
        {
            string path = folder + "/" + name;
            GameObject prefab = ABTestingGroup == ScreenResource.ABGroup.B ? Resources.Load<GameObject>(path + "_B") : null;
            if (prefab == null)
            {
                prefab = Resources.Load<GameObject>(path);
            }
            if (prefab == null)
            {
                Debug.LogError("No prefab at Resources/" + path);
                return null;
            }
            GameObject go = Instantiate(prefab, m_root);
            go.name = name.ToString();
            view = go.GetComponent<ZalnoviaScreenBase>();
            m_loaded[name] = view;
        }
        return view;
    }

    /// <summary>
    /// The old screen starts out before the new one starts in; the new one gets its data before it
    /// starts in. Overlays the new screen does not list close, and those it lists open. The screen
    /// already shown stays as it is, so what the player set on it is kept.
    /// </summary>
    void DoGoToScreen(ScreenNames name, object data, bool addToHistory)
    {
        ZalnoviaScreenBase next = name == ScreenNames.None ? null : Load("Screens", name);
        if (next == null)
        {
            return;
        }
        if (next == m_current)
        {
            next.Open();
            return;
        }

        ScreenResource resource = next.GetComponent<ScreenResource>();
        OverlayNames[] overlays = resource != null ? resource.Overlays : new OverlayNames[0];
        ZalnoviaScreenBase previous = m_current;
        if (previous != null)
        {
            previous.OnWillTransitionOut();
            if (addToHistory)
            {
                m_history.Add(m_currentName);
            }
        }
        foreach (OverlayNames overlay in m_overlays.ToArray())
        {
            if (Array.IndexOf(overlays, overlay) < 0)
            {
                DoCloseOverlay(overlay);
            }
        }

        m_current = next;
        m_currentName = name;
        next.gameObject.SetActive(true);
        next.RefreshContent(data);
        next.OnWillTransitionIn();
        next.Open();
        foreach (OverlayNames overlay in overlays)
        {
            DoOpenOverlay(overlay);
        }

        if (previous != null)
        {
            previous.OnHasTransitionedOut();
            previous.gameObject.SetActive(false);
        }
        next.OnHasTransitionedIn();
    }

    /// <summary>
    /// A popup already open only gets the new data.
    /// </summary>
    void DoOpenPopup(PopupNames name, object data)
    {
        ZalnoviaScreenBase popup = Load("Popups", name);
        if (popup == null)
        {
            return;
        }
        if (m_popups.Contains(name))
        {
            popup.RefreshContent(data);
            return;
        }
        m_popups.Add(name);
        TransitionIn(popup, data);
    }

    void DoClosePopup(PopupNames name)
    {
        if (m_popups.Remove(name))
        {
            TransitionOut(m_loaded[name]);
        }
    }

    void DoOpenOverlay(OverlayNames name)
    {
        ZalnoviaScreenBase overlay = m_overlays.Contains(name) ? null : Load("Overlays", name);
        if (overlay != null)
        {
            m_overlays.Add(name);
            TransitionIn(overlay, null);
        }
    }

    void DoCloseOverlay(OverlayNames name)
    {
        if (m_overlays.Remove(name))
        {
            TransitionOut(m_loaded[name]);
        }
    }

    static void TransitionIn(ZalnoviaScreenBase view, object data)
    {
        view.gameObject.SetActive(true);
        view.RefreshContent(data);
        view.OnWillTransitionIn();
        view.Open();
        view.OnHasTransitionedIn();
    }

    static void TransitionOut(ZalnoviaScreenBase view)
    {
        view.OnWillTransitionOut();
        view.OnHasTransitionedOut();
        view.gameObject.SetActive(false);
    }
}

/// <summary>
/// The asset behind a yes/no popup: its texts, buttons and where each answer leads.
/// </summary>
public class UIPopupSettings : ScriptableObject
{
    public string Title;
    public string Content;
    public Sprite Image;
    public bool ShowCloseButton;
    public bool ShowYesButton;
    public string YesButtonText;
    public ZalnoviaUIScreenNames YesScreenToGoTo;
    public PopupNames YesPopupToShow;
    public bool ShowNoButton;
    public string NoButtonText;
    public ZalnoviaUIScreenNames NoScreenToGoTo;
    public PopupNames NoPopupToShow;

    public string FormatContent(params object[] args)
    {
        return string.Format(Content, args);
    }
}
