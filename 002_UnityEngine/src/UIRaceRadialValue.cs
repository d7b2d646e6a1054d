/*
 * Shows a value as a whole-number percentage label and a radial fill, both clamped to 0–1. Setting
 * Value redraws only when the new value differs beyond Mathf.Approximately, and Start draws the
 * initial value.
 */
using UnityEngine;

public class UIRaceRadialValue : MonoBehaviour
{
    [SerializeField]
    private ZalnoviaText m_value;

    [SerializeField]
    private ZalnoviaImage m_image;

    private float currentValue;
    public float Value
    {
        get { return currentValue; }
        set
        {
            if (!Mathf.Approximately(currentValue, value))
            {
                currentValue = value;
                RefreshUI();
            }
        }
    }

    private void Start()
    {
        RefreshUI();
    }

    private void RefreshUI()
    {
        float clampedValue = Mathf.Clamp01(currentValue);        
        // The percentage is truncated, not rounded: 0.456 shows 45, 1.3 clamps and shows 100, and
        // -0.2 shows 0.
        m_value.text = ((int)(clampedValue * 100)).ToString();
        m_image.fillAmount = clampedValue;
    }
}
