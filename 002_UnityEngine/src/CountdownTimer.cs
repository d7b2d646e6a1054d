/*
 * Shows the time left until TargetDate, or the time since it passed, on the attached labels. It
 * refreshes once per real-time second while enabled, and immediately whenever TargetDate is set.
 * Each format receives days, hours, minutes and seconds as arguments 0 to 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

[RequireComponent(typeof(ZalnoviaTextPro))]
public class CountdownTimer : MonoBehaviour
{
    ZalnoviaText text;
    ZalnoviaTextPro textPro;
    System.DateTime m_dateTime = System.DateTime.Now;

    [SerializeField, Multiline]
    string over24HoursFormat = string.Empty;

    [FormerlySerializedAs("format"), Multiline, SerializeField] string under24HoursFormat = "STARTS IN \n\r {0} DAYS \n\r {1}:{2:D2}:{3:D2}";

    [SerializeField, Multiline]
    string afterFormat = "FINISHED \n\r {0} DAYS \n\r {1}:{2:D2}:{3:D2} AGO";

    public System.DateTime TargetDate
    {
        set
        {
            m_dateTime = value;
            refreshText();
        }
        get
        {
            return m_dateTime;
        }
    }

    void OnEnable()
    {
        StartCoroutine(EverySecond());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator EverySecond()
    {
        while (true)
        {
            this.refreshText();
            yield return new WaitForSecondsRealtime(1.0f);
        }
    }

    void refreshText()
    {
        // The labels are looked up here rather than in Awake, so setting TargetDate before the
        // object is enabled still finds them. The lookup repeats only while both are null.
        if (this.text == null && this.textPro == null)
        {
            this.text = GetComponent<ZalnoviaText>();
            this.textPro = GetComponent<ZalnoviaTextPro>();
        }

        System.TimeSpan ts = TargetDate - System.DateTime.Now;
        string message = string.Empty;

        // The over-24-hours format applies only when it is non-empty; otherwise longer spans fall
        // through to the under-24-hours format, which also takes days. A span of exactly zero goes
        // to the after format.
        if (ts.TotalHours > 24.0f && !string.IsNullOrEmpty(this.over24HoursFormat))
        {
            message = string.Format(this.over24HoursFormat, ts.Days, ts.Hours, ts.Minutes, ts.Seconds);

        }
        else if (ts.TotalMilliseconds > 0.0f)
        {
            message = string.Format(this.under24HoursFormat, ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
        }
        else
        {
            // Past the target every TimeSpan component is zero or negative, so absolute values are
            // shown. Being 90 seconds late gives Minutes -1 and Seconds -30, which print as 1 and
            // 30.
            message = string.Format(this.afterFormat, System.Math.Abs(ts.Days), System.Math.Abs(ts.Hours), System.Math.Abs(ts.Minutes), System.Math.Abs(ts.Seconds));
        }

        if (this.text != null)
        {
            this.text.text = message;
        }

        if (this.textPro != null)
        {
            this.textPro.text = message;
        }
    }
}
