/*
 * Counts steps toward a fixed total and reports the fraction done through callbacks.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "F1/Progress Asset")]
public class ProgressAsset : ScriptableObject
{
    [SerializeField]
    private string m_description;

    [SerializeField]
    private int m_steps;

    private int m_currentStep;

    public int Steps { get {return m_steps;} } 

    public Action<float> OnValueChanged;
    public Action OnComplete;

    /// <summary>
    /// With 4 steps and 3 calls to NextStep this is 0.75, and 0 steps gives NaN.
    /// </summary>
    public float Progress { get { return (float)m_currentStep / (float)m_steps; } } 

    public void NextStep()
    {
        m_currentStep = Math.Min(m_currentStep + 1, m_steps);
        if (OnValueChanged != null) OnValueChanged.Invoke(Progress);
        // The count is clamped, so each call after reaching the total fires OnComplete again.
        if (m_currentStep >= m_steps && OnComplete != null) OnComplete.Invoke();
    }

    public void Reset()
    {
        m_currentStep = 0;
    }
}
