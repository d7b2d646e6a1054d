using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Used for animating text while a dialog box is open.
/// </summary>
[RequireComponent(typeof(ZalnoviaText))]
public class UIAnimatedText : MonoBehaviour
{
    private ZalnoviaText m_text;
    private string m_fullText;
    private bool m_isAnimating;

    // Settings
    /// <summary>
    /// Set the seconds per letter to give a typewriter effect to the sentences.
    /// </summary>
    [SerializeField] public float m_secondsPerLetter = 0.05f;

    /// <summary>
    /// Amount of time to wait before animating in the text.
    /// Used for waiting for UI to transition in before playing text.
    /// If we don't wait, text will animate in before player sees it.
    /// </summary>
    [SerializeField] public float m_delay = 0.5f;

    #region Properties
    public bool IsAnimating { get { return m_isAnimating; } }
    #endregion


    #region InspectorMethods
    private void Awake()
    {
        if (m_text == null)
        {
            m_text = GetComponent<ZalnoviaText>();
        }
    }

    /// <summary>
    /// Disabling stops any typing and blanks the text, so reopening never shows a stale or
    /// half-typed line.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        m_text.text = String.Empty;
        m_isAnimating = false;
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// Display animated text in the text component on this GameObject.
    /// </summary>
    /// <param name="text">Text to animate in.</param>
    public void Display(string text)
    {
        // An earlier line still typing stops, so only one animation writes the text.
        StopAllCoroutines();
        m_fullText = text;
        StartCoroutine(animate());
    }

    /// <summary>
    /// Skip the text animation to see full text.
    /// </summary>
    public void Skip()
    {
        StopAllCoroutines();
        // Skip shows the stored full text at once; it relies on Display having set it.
        m_text.text = m_fullText;
        m_isAnimating = false;
    }
    #endregion

    private IEnumerator animate()
    {
        m_isAnimating = true;
        m_text.text = String.Empty; // blank just in case text wasn't clear before.

        // wait for other transitions to complete
        yield return new WaitForSecondsRealtime(m_delay);

        // Accounting for tags in the text string.
        float t = 0;
        Regex regexOpen = new Regex(Regex.Escape("<b>"));
        Regex regexClose = new Regex(Regex.Escape("</b>"));
        // Each step reveals one more visible character; a '<' jumps the index past the whole tag
        // so markup is never shown half-typed.
        for (int i = 0; i < m_fullText.Length; i++)
        {
            if (m_fullText[i] == '<')
            {
                while(i < m_fullText.Length && m_fullText[i] != '>')
                {
                    i++;
                }       // find end of tag
                i++;    // skip '>' too
            }
            // A tag at the very end of the string leaves nothing more to reveal, so the loop stops
            // and the full text is set below.
            if(i >= m_fullText.Length)
            {
                break;
            }

            string before = m_fullText.Substring(0, i);
            string after = m_fullText.Substring(i, m_fullText.Length - i);
            // close </b> if is open
            if (regexOpen.Matches(before).Count > regexClose.Matches(before).Count)
            {
                before = before + "</b>";
            }
            // open <b> if is closed
            if (regexClose.Matches(after).Count > regexOpen.Matches(after).Count)
            {
                after = "<b>" + after;
            }

            // The unrevealed tail is drawn fully transparent rather than cut off, so layout and
            // line wrapping stay fixed while letters appear.
            m_text.text = String.Format("{0}<color=#ffffff00>{1}</color>", before, after);

            t = 0;
            // Unscaled time keeps typing going while the game is paused or slowed; at 0.05 s per
            // letter a 40-letter line takes about 2 s.
            while (t < m_secondsPerLetter)
            {
                yield return new WaitForEndOfFrame();
                t += Time.unscaledDeltaTime;
            }
        }
        m_text.text = m_fullText;
        m_isAnimating = false;
    }
}
