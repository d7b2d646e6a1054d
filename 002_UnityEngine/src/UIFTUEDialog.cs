/*
 * Shows a list of localised lines one at a time through animated text and fires m_OnFinished when
 * the last line appears. Start drops None keys and then shows the first line. Next finishes a line
 * that is still animating; otherwise it shows the next line. Once every line is shown, Next
 * advances the tutorial, unless the user has an action to perform. When the last line waits on a
 * user action, the interaction blocker and the tap prompt are hidden.
 */
using RoboRyanTron.SearchableEnum;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIFTUEDialog : MonoBehaviour
{
    [SerializeField]
    [SearchableEnum]
    private LocalisationKeysClass[] m_text;
    [SerializeField]
    private UIAnimatedText m_animatedText;
    [SerializeField]
    private ZalnoviaText m_tapToContinue;
    [SerializeField]
    private bool m_userHasActionToPerform;
    [SerializeField]
    private GameObject m_interactionBlocker;
    [SerializeField]
    public UnityEvent m_OnFinished;

    /// <summary>
    /// The number of lines shown so far. It equals m_text.Length once the last line is on screen.
    /// </summary>
    private int m_index;

    public bool UserHasActionToPerform
    {
        set
        {
            m_userHasActionToPerform = value;
        }
        get
        {
            return m_userHasActionToPerform;
        }
    }

    public LocalisationKeysClass[] Texts
    {
        get
        {
            return this.m_text;
        }

        set
        {
            this.m_text = value;
        }
    }

    public int CurrentIndex
    {
        get
        {
            return this.m_index;
        }
    }

    /// <summary>
    /// Entries set to None are dropped before the first line appears.
    /// </summary>
    void Start()
    {
        var newTexts = new List<LocalisationKeysClass>();
        foreach (var text in this.Texts)
        {
            if (text.Value != LocalisationKeys.None)
            {
                newTexts.Add(text);
            }
        }

        // After this, Texts and CurrentIndex refer to the filtered list.
        this.Texts = newTexts.ToArray();

        advanceText();
    }

    public void Next()
    {
        if(!this.enabled)
        {
            return;
        }

        // A tap during typing only completes the current line, so moving on takes a second tap.
        if (m_animatedText.IsAnimating)
        {
            m_animatedText.Skip();
            return;
        }

        if (m_index < m_text.Length)
        {
            advanceText();
        }
        else if (m_index == m_text.Length)
        {
            // With an action pending, the dialog stays on its last line and the tutorial must be
            // advanced elsewhere.
            if(!m_userHasActionToPerform)
            {
                FTUEConfiguration.Next();
            }
        }
    }

    private void advanceText()
    {
        string text;

        // With an empty list nothing is shown and the index stays at 0, so the dialog finishes at
        // once.
        if(this.Texts.Length > 0)
        {
            text = ZalnoviaCore.Localise(this.Texts[m_index].Value);
            m_animatedText.Display(text);
            m_index++;
        }

        // Example: three lines with an action pending. After the third line, m_index is 3, which
        // equals the length, so the blocker is turned off and the tap prompt is hidden.
        var shouldDisableInteractionBlocker = m_index == m_text.Length && m_userHasActionToPerform;

        if(shouldDisableInteractionBlocker)
        {
            if(m_interactionBlocker != null)
            {
                m_interactionBlocker.SetActive(false);
            }
        }

        m_tapToContinue.gameObject.SetActive(!shouldDisableInteractionBlocker);

        if(m_index == m_text.Length)
        {
            // This fires when the last line starts showing, not when the user dismisses it.
            m_OnFinished.Invoke();
        }
    }
}
