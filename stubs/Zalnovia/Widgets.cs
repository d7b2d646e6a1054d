// Stand-in for the maker's UI widgets: thin subclasses of the UI types (text with the localisation
// hook, a button with a built-in action, a plain scrolling list of items, an Animator facade) and the
// small helpers the views use (badge, fill bars, rapid-action collector).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A label. It also holds the localisation functions the game hands in at start.
/// </summary>
public class ZalnoviaText : Text
{
    static Func<string, string> s_localise;
    static Func<string, bool> s_keyExists;

    public static void SetLocalisationSystem(Func<string, string> localise, Func<string, bool> keyExists)
    {
        s_localise = localise;
        s_keyExists = keyExists;
    }

    /// <summary>
    /// The key's text formatted with the arguments; the key's name until a system is set.
    /// </summary>
    public static string Localise(LocalisationKeys key, params object[] args)
    {
        string text = s_localise != null ? s_localise(key.ToString()) : key.ToString();
        return string.Format(text, args);
    }

    /// <summary>
    /// The text of a key when one exists by that name, else the string itself.
    /// </summary>
    internal static string LocaliseIfKey(string keyOrText)
    {
        return s_keyExists != null && s_keyExists(keyOrText) ? s_localise(keyOrText) : keyOrText;
    }
}

public class ZalnoviaTextPro : TMPro.TextMeshProUGUI
{
}

public class ZalnoviaImage : Image
{
}

public class ZalnoviaToggle : Toggle
{
}

public class ZalnoviaSlider : Slider
{
}

public class ZalnoviaInputField : InputField
{
}

/// <summary>
/// A button that plays the press sound, runs its onClick listeners and then its own action.
/// </summary>
public class ZalnoviaButton : Button
{
    [SerializeField]
    ButtonActionTypeClass m_actionType = new ButtonActionTypeClass();
    [SerializeField]
    ScreenNamesClass m_targetScreen = new ScreenNamesClass();
    [SerializeField]
    PopupNamesClass m_targetPopup = new PopupNamesClass();
    [SerializeField]
    ButtonClickedEvent m_customEvents = new ButtonClickedEvent();

    public ButtonActionType ActionType
    {
        get { return m_actionType.Value; }
        set { m_actionType.Value = value; }
    }

    public void SetAction(ButtonActionTypeClass action, ScreenNamesClass targetScreen, PopupNamesClass targetPopup, ButtonClickedEvent customEvents)
    {
        m_actionType = action;
        m_targetScreen = targetScreen;
        m_targetPopup = targetPopup;
        m_customEvents = customEvents;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!isActiveAndEnabled || !interactable)
        {
            return;
        }
        EventRouter.Global.RouteEvent(ZalnoviaAudioEventCode.PlayOneShotSound, SoundClipNames.DefaultButtonPress);
        base.OnPointerClick(eventData);
        RunAction();
    }

    void RunAction()
    {
        // The screen, popup or overlay and the list item this button is on.
        IScreenEventListener screen = GetComponentInParent<ZalnoviaScreenBase>();
        IItemEventListener item = GetComponentInParent<ZalnoviaScrollerItem>();
        switch (ActionType)
        {
            case ButtonActionType.GoToScreen:
                EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, m_targetScreen.Value);
                break;
            case ButtonActionType.OpenPopup:
                EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, m_targetPopup.Value);
                break;
            case ButtonActionType.OnBackButton:
                screen.OnBackButton();
                break;
            case ButtonActionType.Close:
                screen.Close();
                break;
            case ButtonActionType.Confirm:
                screen.Confirm(gameObject);
                break;
            case ButtonActionType.Cancel:
                screen.Cancel(gameObject);
                break;
            case ButtonActionType.Prev:
                screen.Prev(gameObject);
                break;
            case ButtonActionType.Next:
                screen.Next(gameObject);
                break;
            case ButtonActionType.ToggleExpanded:
                item.ToggleExpanded();
                break;
            case ButtonActionType.ToggleSelected:
                item.ToggleSelected();
                break;
            case ButtonActionType.QuitApp:
                Application.Quit();
                break;
            case ButtonActionType.Custom:
                if (m_customEvents != null)
                {
                    m_customEvents.Invoke();
                }
                break;
        }
    }
}

/// <summary>
/// A plain list: ItemCount copies of the item prefab under the content, each told its index.
/// Snap and AutoScroll record the index scrolled to; Snap binds the rows again, as a recycling list
/// binds those it brings into view.
/// </summary>
public class ZalnoviaScrollRect : ScrollRect
{
    [SerializeField]
    GameObject m_itemPrefab;
    [SerializeField]
    int m_itemCount;

    readonly List<ZalnoviaScrollerItem> m_items = new List<ZalnoviaScrollerItem>();

    public int ItemCount
    {
        get { return m_itemCount; }
    }

    public float Position { get; private set; }

    void Awake()
    {
        for (int i = 0; i < m_itemCount; i++)
        {
            ZalnoviaScrollerItem item = Instantiate(m_itemPrefab, content).GetComponent<ZalnoviaScrollerItem>();
            m_items.Add(item);
            item.SetIndex(i);
        }
    }

    public void Snap(float index)
    {
        Position = index;
        RefreshContent();
    }

    public void AutoScroll(float index)
    {
        Position = index;
    }

    public void RefreshContent()
    {
        foreach (ZalnoviaScrollerItem item in m_items)
        {
            item.SetIndex(item.Index);
        }
    }
}

/// <summary>
/// One row of a ZalnoviaScrollRect. Selecting it tells the screen it is on.
/// </summary>
public class ZalnoviaScrollerItem : MonoBehaviour, IItemEventListener
{
    [SerializeField]
    protected ZalnoviaText m_itemText;

    public int Index { get; private set; }

    public bool IsSelected { get; private set; }

    internal void SetIndex(int index)
    {
        Index = index;
        OnIndexChanged(index);
    }

    protected virtual void OnIndexChanged(int index)
    {
    }

    protected virtual void OnEnable()
    {
    }

    public virtual void ToggleExpanded()
    {
    }

    public virtual void ToggleSelected()
    {
        IsSelected = true;
        GetComponentInParent<ZalnoviaScreenBase>().Select(Index, gameObject);
    }
}

/// <summary>
/// Sets the parameters of the Animator beside it.
/// </summary>
[RequireComponent(typeof(Animator))]
public class ZalnoviaAnimatedUI : MonoBehaviour
{
    public void SetBool(string name, bool value)
    {
        GetComponent<Animator>().SetBool(name, value);
    }

    public void SetTrigger(string name)
    {
        GetComponent<Animator>().SetTrigger(name);
    }

    public void ResetTrigger(string name)
    {
        GetComponent<Animator>().ResetTrigger(name);
    }

    public void SetFloat(string name, float value)
    {
        GetComponent<Animator>().SetFloat(name, value);
    }

    /// <summary>
    /// Jumps to the end of the triggered transition; without animation that is the trigger itself.
    /// </summary>
    public void FastForward(string trigger)
    {
        GetComponent<Animator>().SetTrigger(trigger);
    }
}

public class ZalnoviaEventTrigger : EventTrigger
{
    [Serializable]
    public class AdvancedSettings
    {
        public bool m_allowMultitouch;
    }

    [SerializeField]
    protected AdvancedSettings m_advanced = new AdvancedSettings();
}

/// <summary>
/// A count badge: shows the number in its label.
/// </summary>
public class NotificationBadge : MonoBehaviour
{
    [SerializeField]
    ZalnoviaText m_label;

    public int Count
    {
        set { m_label.text = value.ToString(); }
    }
}

/// <summary>
/// A bar whose fill image spans from..to within min..max (its anchors along x).
/// </summary>
public class FillBar : MonoBehaviour
{
    [SerializeField]
    ZalnoviaImage m_fill;

    public Color Color
    {
        set { m_fill.color = value; }
    }

    public void ShowDelta(float min, float max, float from, float to)
    {
        RectTransform rect = m_fill.rectTransform;
        rect.anchorMin = new Vector2(Fraction(min, max, from), rect.anchorMin.y);
        rect.anchorMax = new Vector2(Fraction(min, max, to), rect.anchorMax.y);
    }

    static float Fraction(float min, float max, float value)
    {
        return max > min ? (value - min) / (max - min) : 0f;
    }
}

/// <summary>
/// A fill bar that shows its end value within min..max; without animation it is there at once.
/// </summary>
public class AnimatedFillBar : MonoBehaviour
{
    public float m_min;
    public float m_max;
    public float m_startValue;
    public float m_endValue;

    [SerializeField]
    ZalnoviaImage m_fill;

    void Update()
    {
        m_fill.fillAmount = m_max > m_min ? (m_endValue - m_min) / (m_max - m_min) : 0f;
    }
}

/// <summary>
/// On the device it sleeps the target's Update while the view is idle; here the target always runs.
/// </summary>
public class UISleepMonoUpdate : MonoBehaviour
{
    public MonoBehaviour TargetScript { get; set; }
}

/// <summary>
/// Receives the rapid actions of the buttons under it. No view of the game acts on them, so it
/// accepts every press and does nothing more.
/// </summary>
public class ScreenEventCollector : MonoBehaviour, IRapidActionListener
{
    public bool RapidActionStart(RapidActionType action, string custom, GameObject source)
    {
        return true;
    }

    public void RapidActionEnd(RapidActionType action, string custom, GameObject source)
    {
    }

    public void RapidAction(RapidActionType action, string custom, GameObject source)
    {
    }

    public void RapidActionPressure(RapidActionType action, float pressure, string custom, GameObject source)
    {
    }
}
