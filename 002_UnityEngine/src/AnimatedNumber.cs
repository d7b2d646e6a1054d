/*
 * Shows an integer moving from m_startValue to m_endValue on each of the two label components
 * found on the same object. The shown value is Mathf.Lerp(start, end, m_lerp) cast to int. An
 * Animator can drive it by writing the serialized slider, or Animate can drive it with a coroutine
 * that advances m_lerp in unscaled time. Update redraws from m_lerp every frame, so both paths
 * show the same number.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedNumber : MonoBehaviour
{
    public int m_startValue;
    public int m_endValue;
    [SerializeField, Range(0.0f, 1.0f), Tooltip("Use this slider to update the value using an Animator")]
    float m_lerp;
    public float LerpValue
    {
        get
        {
            return m_lerp;
        }
        set
        {
            m_lerp = value;
        }
    }

    public string m_format = "{0}";
    ZalnoviaText m_label;
    ZalnoviaTextPro m_labelPro;

    void Awake()
    {
        m_label = GetComponent<ZalnoviaText>();
        m_labelPro = GetComponent<ZalnoviaTextPro>();
        // Clears the labels until the first value is drawn.
        this.UpdateText(string.Empty);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Animate(float delay, float duration)
    {
        StopAllCoroutines();
        StartCoroutine(doCountdown(delay, duration));
    }

    IEnumerator doCountdown(float m_delay, float m_duration)
    {
        int value = m_startValue;
        // Reset before the delay, so Update draws the start value while it waits.
        m_lerp = 0.0f;
        UpdateText(value);
        yield return new WaitForSecondsRealtime(m_delay);

        // Mathf.Lerp clamps m_lerp at 1, so once m_lerp passes 1 the value equals m_endValue and
        // the loop ends. For example, going from 0 to 100 over 2 seconds at 60 fps adds about
        // 0.0083 per frame, and the int cast truncates 50.5 to 50.
        while (value != m_endValue)
        {
            m_lerp += Time.unscaledDeltaTime / m_duration;
            value = (int)Mathf.Lerp(m_startValue, m_endValue, m_lerp);
            UpdateText(value);
            yield return new WaitForEndOfFrame();
        }
    }

    void Update()
    {
        int value = (int)Mathf.Lerp(m_startValue, m_endValue, m_lerp);
        UpdateText(value);
    }

    void UpdateText(int value)
    {
        UpdateText(string.Format(m_format, value));
    }

    void UpdateText(string text)
    {
        if (m_label != null)
        {
            m_label.text = text;
        }

        if (m_labelPro != null)
        {
            m_labelPro.text = text;
        }
    }
}
