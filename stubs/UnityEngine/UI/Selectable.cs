// Stand-in for UnityEngine.UI's controls: Selectable, Button, Toggle (with ToggleGroup), Slider and
// InputField. They keep their values and raise their events as Unity does; a tap is a call to
// OnPointerClick, which acts only while the control is active, enabled and interactable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>
        /// Moves keyboard focus here; a headless run has no keyboard, so nothing follows.
        /// </summary>
        public virtual void Select()
        {
        }

        protected bool CanBeTapped
        {
            get { return isActiveAndEnabled && m_Interactable; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeTapped)
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] internal bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// A toggle belongs to its group's list while it is active and enabled, as in Unity.
        /// </summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.Unregister(this);
                }
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled)
                {
                    m_Group.Register(this);
                }
            }
        }

        /// <summary>
        /// A change raises onValueChanged. In an active group, turning on switches the others off,
        /// and the last one on stays on unless the group allows switching off.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                bool grouped = m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled;
                if (!value && grouped && !m_Group.CanSwitchOff(this))
                {
                    return;
                }
                m_IsOn = value;
                if (value && grouped)
                {
                    m_Group.SwitchOthersOff(this);
                }
                onValueChanged.Invoke(value);
            }
        }

        protected virtual void OnEnable()
        {
            if (m_Group != null)
            {
                m_Group.Register(this);
            }
        }

        protected virtual void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.Unregister(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeTapped)
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        readonly List<Toggle> m_toggles = new List<Toggle>();

        /// <summary>
        /// Without the callback, the toggles go off without raising onValueChanged, as in Unity.
        /// </summary>
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool allowSwitchOff = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (Toggle toggle in m_toggles.ToArray())
            {
                if (sendCallback)
                {
                    toggle.isOn = false;
                }
                else
                {
                    toggle.m_IsOn = false;
                }
            }
            m_AllowSwitchOff = allowSwitchOff;
        }

        internal void Register(Toggle toggle)
        {
            if (!m_toggles.Contains(toggle))
            {
                m_toggles.Add(toggle);
            }
        }

        internal void Unregister(Toggle toggle)
        {
            m_toggles.Remove(toggle);
        }

        internal bool CanSwitchOff(Toggle toggle)
        {
            return m_AllowSwitchOff || m_toggles.Exists(t => t != toggle && t.isOn);
        }

        internal void SwitchOthersOff(Toggle toggle)
        {
            foreach (Toggle other in m_toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        /// <summary>
        /// A new value raises onValueChanged.
        /// </summary>
        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (clamped != m_Value)
                {
                    m_Value = clamped;
                    m_OnValueChanged.Invoke(clamped);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        /// <summary>
        /// Raised with the text when editing ends (the host's "type" command ends it).
        /// </summary>
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
    }
}
