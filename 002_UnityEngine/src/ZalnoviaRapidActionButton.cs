/*
 * A held UI button that turns presses from pointer events or mapped keys into rapid actions on a
 * parent ScreenEventCollector, or into global GoToScreen and OpenPopup events. SetPressed is the
 * one place a press starts or ends: it plays sounds, asks the parent screen to start the action,
 * sends the first action and later RapidActionEnd. Each Update repeats the action every
 * m_cooldownTime seconds while held, fills the cooldown gauge, releases a press whose mouse button
 * went up, samples touch pressure, polls keys and picks the animator state. Awake caches component
 * references and has-flags that the other methods test instead of checking for null; the
 * CooldownGauge setter keeps m_hasGauge in step afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(UISleepMonoUpdate))]
public class ZalnoviaRapidActionButton : ZalnoviaEventTrigger, ICloneAndDeprecate
{
    /// <summary>
    /// None sits at -1 outside the real states, so m_currentState starts unequal to anything
    /// UpdateState picks and its first pass always runs OnStateChange.
    /// </summary>
    public enum RapidActionButtonState
    {
        None = -1,
        Normal,
        Pressed,
        Disabled,
        Cooldown
    }

    [SerializeField, HideInInspector]
    private bool m_interactable = true;
    [SerializeField, HideInInspector]
    private RapidActionTypeClass m_actionType = new RapidActionTypeClass();

    /// <summary>
    /// At zero or below, Update never repeats the action, so each press sends a single action.
    /// </summary>
    [Tooltip("If this is set to a value above zero then the action will tigger every N seconds so long as the button is held down.")]
    [SerializeField, HideInInspector]
    private float m_cooldownTime = 0.5f;
    [Tooltip("If this flag is set then the animator will get a \"Cooldown\" trigger.")]
    [SerializeField, HideInInspector]
    private bool m_useCooldownState = false;
    [SerializeField, HideInInspector]
    private bool m_useCooldownGauge = false;
    [SerializeField, HideInInspector]
    private Image m_cooldownGauge = null;

    [SerializeField, HideInInspector]
    private ButtonAnimationNamesClass m_animationType = new ButtonAnimationNamesClass(ButtonAnimationNames.Default);
    [SerializeField, HideInInspector]
    private SoundClipNamesClass m_buttonDownSound = new SoundClipNamesClass(SoundClipNames.None);
    [SerializeField, HideInInspector]
    private SoundClipNamesClass m_buttonUpSound = new SoundClipNamesClass(SoundClipNames.None);
    [SerializeField, HideInInspector]
    private SoundClipNamesClass m_triggerSound = new SoundClipNamesClass(SoundClipNames.None);
    [SerializeField, HideInInspector]
    private SoundClipNamesClass m_disabledSound = new SoundClipNamesClass(SoundClipNames.None);
    [SerializeField, HideInInspector]
    private ScreenEventCollector m_parentScreen = null;
    [SerializeField, HideInInspector]
    private RuntimeAnimatorController m_customController = null;
    [SerializeField, HideInInspector]
    private string m_customActionString = "custom1";
    [SerializeField, HideInInspector]
    private bool m_isPressureSensitive = false;
    [SerializeField, HideInInspector]
    private bool m_useBlendTree = true;
    /// <summary>
    /// m_minPressure and m_maxPressure bound the raw touch pressure that UpdatePressure maps onto
    /// 0..1 for the Pressure animator float.
    /// </summary>
    [SerializeField, HideInInspector, Range(0.0f, 5.0f)]
    private float m_minPressure = 0.0f;
    [SerializeField, HideInInspector, Range(0.0f, 5.0f)]
    private float m_maxPressure = 2.0f;
    /// <summary>
    /// Seconds between pressure samples; the default of 0.016 gives about one sample per frame at
    /// 60 frames per second.
    /// </summary>
    [SerializeField, HideInInspector, Range(0.016f, 0.25f)]
    private float m_sampleTime = 0.016f;
    /// <summary>
    /// Holding any of these keys presses the button through a raycast at its position; see
    /// UpdateInput.
    /// </summary>
    [SerializeField]
    private KeyCode[] m_keyMappings;
    [SerializeField, HideInInspector]
    private ScreenNamesClass m_targetScreen = new ScreenNamesClass();
    [SerializeField, HideInInspector]
    private PopupNamesClass m_targetPopup = new PopupNamesClass();

    [SerializeField, HideInInspector]
    private bool m_justAdded = true;

    /// <summary>
    /// Last state handed to OnStateChange; UpdateState compares against it so triggers are sent
    /// only on a change.
    /// </summary>
    private RapidActionButtonState m_currentState = RapidActionButtonState.None;
    private bool m_isCoolingDown = false;
    private bool m_isPressed = false;
    private bool m_hasAnim = false;
    private bool m_hasGauge = false;
    /// <summary>
    /// Scaled Time.time at which the next repeat may fire, while m_enableTime and
    /// m_noStateChangeUntil below use unscaled time.
    /// </summary>
    private float m_nextTrigger = 0.0f;
    private float m_nextPressureUpdate = 0.0f;

    /// <summary>
    /// Unscaled time of the last OnEnable, used by OnStateChange for presses within 0.25 s of
    /// enabling.
    /// </summary>
    private float m_enableTime = 0.0f;
    /// <summary>
    /// Unscaled time before which UpdateState keeps the current state; SetPressed sets it 0.25 s
    /// ahead after a screen or popup request.
    /// </summary>
    private float m_noStateChangeUntil = 0.0f;

    private bool m_hasParentScreen = false;
    /// <summary>
    /// True while a mapped key holds the button; it keeps Update from releasing the press when no
    /// mouse button is down.
    /// </summary>
    private bool m_isKeyPressed = false;

    private RectTransform m_rectTransform;
    private ZalnoviaAnimatedUI m_animManager;

    private const string k_normalTrigger = "Normal";
    private const string k_disabledTrigger = "Disabled";
    private const string k_pressedTrigger = "Pressed";
    private const string k_cooldownTrigger = "Cooldown";
    private const string k_clickTrigger = "OnClick";
    private const string k_disabledClickTrigger = "OnDisabledClick";
    private const string k_pressureParameter = "Pressure";

    public bool WasJustAdded
    {
        get { return m_justAdded; }
        set { m_justAdded = value; }
    }

    public bool Interactable
    {
        get { return m_interactable; }
        set
        {
            // A press held when the button is disabled is let go first, so its action ends.
            if (!value) SetPressed(false);
            m_interactable = value;
        }
    }

    public RapidActionType ActionType
    {
        get { return m_actionType.Value; }
        set { m_actionType.Value = value; }
    }

    public bool HasParentScreen
    {
        // Reads the field itself rather than the cached m_hasParentScreen, so it reflects an
        // assigned screen before Awake or FindParentScreen refresh the flag.
        get { return m_parentScreen != null; }
    }

    public ButtonAnimationNames ButtonAnimationType
    {
        get { return m_animationType.Value; }
        set { m_animationType.Value = value; }
    }

    public float CooldownTime
    {
        get { return m_cooldownTime; }
        set { m_cooldownTime = value; }
    }

    public bool UseCooldownGauge
    {
        get { return m_useCooldownGauge; }
    }

    public string CustomAction
    {
        get { return m_customActionString; }
        set { m_customActionString = value; }
    }

    public Image CooldownGauge
    {
        get { return m_cooldownGauge; }
        set
        {
            // Refreshes m_hasGauge, which Update tests instead of checking the image for null.
            m_cooldownGauge = value;
            m_hasGauge = m_cooldownGauge != null;
        }
    }

    private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_hasParentScreen = m_parentScreen != null;
        m_animManager = GetComponent<ZalnoviaAnimatedUI>();
        m_hasAnim = m_animManager != null;
        m_hasGauge = m_cooldownGauge != null;

        if (m_hasAnim)
        {
            switch (m_animationType.Value)
            {
                case ButtonAnimationNames.Custom:
                    {
                        // Assumes an Animator sits beside ZalnoviaAnimatedUI; GetComponent returns
                        // null otherwise and this line throws.
                        GetComponent<Animator>().runtimeAnimatorController = m_customController;
                    }
                    break;
                case ButtonAnimationNames.Default:
                    {
                        // Default clears the controller; any other animation type leaves whatever
                        // controller the Animator already has.
                        GetComponent<Animator>().runtimeAnimatorController = null;
                    }
                    break;
            }
        }

        GetComponent<UISleepMonoUpdate>().TargetScript = this;
    }

    private void OnEnable()
    {
        m_enableTime = Time.unscaledTime;
    }

    private void Update()
    {
        if (Application.isPlaying)
        {
            // Only repeating action types track cooldown; for others m_isCoolingDown is never
            // updated here.
            if (ActionHasCooldown())
            {
                // Uses <= where CheckNextTrigger uses >, so the button counts as cooling down in
                // exactly the frames in which no repeat can fire.
                m_isCoolingDown = (Time.time <= m_nextTrigger);
                // Repeats need a parent screen to receive them and a positive cooldown, and run
                // only while the button is held.
                if (m_hasParentScreen && m_isPressed && m_cooldownTime > 0.0f)
                {
                    CheckNextTrigger();
                }

                if (m_hasGauge && m_useCooldownGauge)
                {
                    if (m_isCoolingDown)
                    {
                        // Fill is the remaining fraction of the cooldown: with a 0.5 s cooldown
                        // and 0.3 s left, 0.3 / 0.5 gives 0.6; the gauge is hidden once the
                        // cooldown ends.
                        m_cooldownGauge.fillAmount = Mathf.Clamp01((m_nextTrigger - Time.time) / m_cooldownTime);
                        if (!m_cooldownGauge.enabled)
                        {
                            m_cooldownGauge.enabled = true;
                        }
                    }
                    else if (m_cooldownGauge.enabled)
                    {
                        m_cooldownGauge.enabled = false;
                    }
                }
            }

            // Releases a pointer press once mouse button 0 is no longer held, even if no pointer
            // up or exit arrived; a key press is left to UpdateInput.
            if (m_isPressed && !m_isKeyPressed && !Input.GetMouseButton(0))
            {
                SetPressed(false);
            }

            if (m_isPressed || m_isKeyPressed)
            {
                if (m_isPressureSensitive)
                {
                    UpdatePressure();
                }
            }

            // Input runs before UpdateState, so a key press or release this frame already shows in
            // the chosen state.
            UpdateInput();
            UpdateState();
        }
    }

    private void OnTransformParentChanged()
    {
        if (ActionRequiresParentScreen())
        {
            // Cleared first because FindParentScreen keeps any screen already set.
            m_parentScreen = null;
            FindParentScreen();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // A disabled button still gives feedback, the disabled sound and an OnDisabledClick
        // trigger, but no press; the base handler runs in both cases.
        if (m_interactable)
        {
            if (GestureController.CanPressButton(0.0f, m_advanced.m_allowMultitouch))
            {
                SetPressed(true);
            }
        }
        else
        {
            PlaySound(m_disabledSound.Value);
            if (m_hasAnim)
            {
                m_animManager.SetTrigger(k_disabledClickTrigger);
            }
        }

        base.OnPointerDown(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the button ends the press; when nothing was held, SetPressed only clears the
        // flag.
        SetPressed(false);
        base.OnPointerExit(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // With the mouse held, sliding onto the button presses it when GestureController.CanDrag
        // allows it.
        if (Input.GetMouseButton(0))
        {
            if (GestureController.CanDrag)
            {
                SetPressed(true);
            }
        }

        base.OnPointerEnter(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        SetPressed(false);
        base.OnPointerUp(eventData);
    }

    private void UpdateInput()
    {
        if (m_interactable)
        {
            // Any one mapped key held counts as pressed.
            bool isPressed = false;
            for (int i = 0; i < m_keyMappings.Length; ++i)
            {
                if (Input.GetKey(m_keyMappings[i]))
                {
                    isPressed = true;
                    break;
                }
            }

            // Acts when the key state flips, and also on every frame a key is held while the
            // button is not pressed, so a refused or dropped press is tried again.
            if (m_isKeyPressed != isPressed || (!m_isPressed && isPressed != false))
            {
                m_isKeyPressed = isPressed;
                // Without an EventSystem the key state is still stored but no press or release is
                // sent.
                if (EventSystem.current != null)
                {
                    var eventData = new PointerEventData(EventSystem.current);
                    // The fake pointer first sits at transform.position; the press goes through
                    // only when the top raycast hit is this button or a direct child, so an
                    // element on top blocks it.
                    eventData.position = transform.position;
                    if (isPressed)
                    {
                        var fixedSize = false;
                        List<RaycastResult> results = new List<RaycastResult>();
                        EventSystem.current.RaycastAll(eventData, results);

                        if (results.Count > 0)
                        {
                            if (results[0].gameObject.transform == transform)
                            {
                                OnPointerDown(eventData);
                                fixedSize = true;
                            }
                            else if (results[0].gameObject.transform.parent == transform)
                            {
                                OnPointerDown(eventData);
                                fixedSize = true;
                            }
                        }

                        // When the first point misses, the press is tried again at the rect's
                        // center, which differs from the pivot when the pivot is not centered.
                        if (!fixedSize)
                        {
                            // rect.center is in local units, so it is taken through the transform
                            // and follows the canvas scale.
                            eventData.position = m_rectTransform.TransformPoint(m_rectTransform.rect.center);
                            EventSystem.current.RaycastAll(eventData, results);
                            if (results.Count > 0)
                            {
                                if (results[0].gameObject.transform == transform)
                                {
                                    OnPointerDown(eventData);
                                }
                                else if (results[0].gameObject.transform.parent == transform)
                                {
                                    OnPointerDown(eventData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A key release goes through OnPointerUp, which releases the press and
                        // calls the base handler.
                        OnPointerUp(eventData);
                    }
                }
            }
        }
        else
        {
            // Clearing the key state while disabled makes a key still held at re-enabling count as
            // a new press.
            m_isKeyPressed = false;
        }
    }

    /// <summary>
    /// Picks one state by priority: Disabled, then Cooldown (only with m_useCooldownState), then
    /// Pressed, then Normal.
    /// </summary>
    private void UpdateState()
    {
        // During the hold set by SetPressed the state stays as it is and no trigger is sent.
        if (Time.unscaledTime > m_noStateChangeUntil)
        {
            var newState = RapidActionButtonState.None;

            if (!m_interactable)
            {
                newState = RapidActionButtonState.Disabled;
            }
            else if (m_isCoolingDown && m_useCooldownState)
            {
                newState = RapidActionButtonState.Cooldown;
            }
            else if (m_isPressed)
            {
                newState = RapidActionButtonState.Pressed;
            }
            else
            {
                newState = RapidActionButtonState.Normal;
            }

            if (newState != m_currentState)
            {
                OnStateChange(newState);
            }
        }
    }

    private void UpdatePressure()
    {
        // Samples at most once per m_sampleTime of unscaled time.
        if (Time.unscaledTime >= m_nextPressureUpdate)
        {
            m_nextPressureUpdate = Time.unscaledTime + m_sampleTime;

            // Stays 1 when the device reports no pressure or no touch exists, so a mouse or key
            // press sends full pressure.
            var pressure = 1.0f;

            if (Input.touchPressureSupported)
            {
                var touchCount = Input.touchCount;
                var touchIndex = -1;
                var touchDistance = float.MaxValue;
                // Takes the touch nearest the rect's position, compared by squared distance, which
                // orders the same as distance.
                for (int i = 0; i < touchCount; ++i)
                {
                    var touch = Input.GetTouch(i);
                    var touchDist = (touch.position - new Vector2(m_rectTransform.position.x, m_rectTransform.position.y)).sqrMagnitude;
                    if (touchDist < touchDistance)
                    {
                        touchDistance = touchDist;
                        touchIndex = i;
                    }
                }

                if (touchIndex >= 0)
                {
                    pressure = Input.GetTouch(touchIndex).pressure;
                }
            }

            if (m_useBlendTree && m_hasAnim)
            {
                // Maps pressure onto 0..1: with min 0 and max 2, a pressure of 1 gives 0.5 and
                // anything past 2 clamps to 1.
                m_animManager.SetFloat(k_pressureParameter, Mathf.Clamp01((pressure - m_minPressure) / (m_maxPressure - m_minPressure)));
            }

            if (m_hasParentScreen)
            {
                // The parent screen gets the raw, unmapped pressure.
                m_parentScreen.RapidActionPressure(m_actionType.Value, pressure, m_customActionString, gameObject);
            }
        }
    }

    protected virtual void OnStateChange(RapidActionButtonState state)
    {
        if (m_hasAnim)
        {
            switch (state)
            {
                case RapidActionButtonState.Normal:
                    m_animManager.ResetTrigger(k_pressedTrigger);
                    m_animManager.SetTrigger(k_normalTrigger);
                    break;
                case RapidActionButtonState.Pressed:
                    // Within 0.25 s of OnEnable the Pressed trigger goes through FastForward
                    // instead of SetTrigger.
                    if ((Time.unscaledTime - m_enableTime) < 0.25f)
                    {
                        m_animManager.FastForward(k_pressedTrigger);
                    }
                    else
                    {
                        m_animManager.SetTrigger(k_pressedTrigger);
                    }
                    break;
                case RapidActionButtonState.Disabled:
                    m_animManager.SetTrigger(k_disabledTrigger);
                    break;
                case RapidActionButtonState.Cooldown:
                    m_animManager.SetTrigger(k_cooldownTrigger);
                    break;
            }
        }

        // Stored even without an animator, so UpdateState still compares against the last state.
        m_currentState = state;
    }

    private void CheckNextTrigger()
    {
        // Fires only once m_nextTrigger has passed, then moves it m_cooldownTime ahead: with 0.5
        // s, a press at t=10 fires at once and next after t=10.5. Both callers check for a parent
        // screen, since m_parentScreen is used here unchecked.
        if (Time.time > m_nextTrigger)
        {
            m_nextTrigger = Time.time + m_cooldownTime;
            PlaySound(m_triggerSound.Value);
            if (m_hasAnim)
            {
                m_animManager.SetTrigger(k_clickTrigger);
            }
            // Only Custom actions send the custom string; other types send null.
            var customString = (m_actionType.Value == RapidActionType.Custom) ? m_customActionString : null;
            m_parentScreen.RapidAction(m_actionType.Value, customString, gameObject);
        }
    }

    private void PlaySound(SoundClipNames soundClipName)
    {
        if (soundClipName != SoundClipNames.None)
        {
            EventRouter.Global.RouteEvent(ZalnoviaAudioEventCode.PlayOneShotSound, soundClipName);
        }
    }

    /// <summary>
    /// Called on every pointer up and exit too; only the release of a held press plays the release
    /// sound and sends RapidActionEnd.
    /// </summary>
    private void SetPressed(bool isPressed)
    {
        // wasPressed lets the release branch act only when a press was actually held.
        bool wasPressed = m_isPressed;
        m_isPressed = isPressed;

        var customString = (m_actionType.Value == RapidActionType.Custom) ? m_customActionString : null;
        if (isPressed)
        {
            PlaySound(m_buttonDownSound.Value);
            switch (m_actionType.Value)
            {
                // Screen and popup actions go out as global events and need no parent screen;
                // afterwards UpdateState is held for 0.25 s.
                case RapidActionType.GoToScreen:
                    {
                        if (m_targetScreen.Value != ScreenNames.None)
                        {
                            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, m_targetScreen.Value);
                            m_noStateChangeUntil = Time.unscaledTime + 0.25f;
                        }
                    }
                    break;
                case RapidActionType.OpenPopup:
                    {
                        if (m_targetPopup.Value != PopupNames.None)
                        {
                            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, m_targetPopup.Value);
                            m_noStateChangeUntil = Time.unscaledTime + 0.25f;
                        }
                    }
                    break;
                default:
                    // RapidActionStart can refuse the press; then it is let go, so neither the
                    // first action nor repeats occur.
                    if (m_hasParentScreen && m_parentScreen.RapidActionStart(m_actionType.Value, customString, gameObject))
                    {
                        // Repeating types go through CheckNextTrigger, which fires only if the
                        // last cooldown has passed; other types send one action with the click
                        // trigger at once.
                        if (ActionHasCooldown())
                        {
                            CheckNextTrigger();
                        }
                        else
                        {
                            if (m_hasAnim)
                            {
                                m_animManager.SetTrigger(k_clickTrigger);
                            }
                            m_parentScreen.RapidAction(m_actionType.Value, customString, gameObject);
                        }
                    }
                    else if (m_hasParentScreen)
                    {
                        m_isPressed = false;
                    }
                    break;

            }
        }
        else if (m_interactable && wasPressed)
        {
            // m_interactable is still true when the Interactable setter calls this, since the
            // setter clears it afterwards, so disabling also sends the release.
            PlaySound(m_buttonUpSound.Value);
            if (m_hasParentScreen)
            {
                m_parentScreen.RapidActionEnd(m_actionType.Value, customString, gameObject);
            }
        }
    }

    /// <summary>
    /// Searches ancestors only when no screen is set, so an assigned screen is kept; the cached
    /// flag is refreshed either way.
    /// </summary>
    public void FindParentScreen()
    {
        if (m_parentScreen == null && ActionRequiresParentScreen())
        {
            m_parentScreen = GetComponentInParent<ScreenEventCollector>();
        }
        m_hasParentScreen = m_parentScreen != null;
    }

    /// <summary>
    /// Every type but None counts, including GoToScreen and OpenPopup, which SetPressed handles
    /// without the screen.
    /// </summary>
    public virtual bool ActionRequiresParentScreen()
    {
        return m_actionType.Value != RapidActionType.None;
    }

    /// <summary>
    /// Only these four types repeat while held and drive the cooldown gauge and state; any other
    /// type sends a single action per press.
    /// </summary>
    public virtual bool ActionHasCooldown()
    {
        switch (m_actionType.Value)
        {
            case RapidActionType.Primary:
            case RapidActionType.Secondary:
            case RapidActionType.Jump:
            case RapidActionType.Custom:
                return true;
        }
        return false;
    }
}
