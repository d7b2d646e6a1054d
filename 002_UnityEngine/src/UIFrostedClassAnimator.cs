/*
 * Drives a blur from Value (0 to 1). Awake gives the image its own material and pushes the
 * starting value. If a UIScreenShotBlur is present, it switches to screenshot mode and hides the
 * image. In that mode, Update captures a blur when Value rises above zero and keeps the blur
 * component enabled only while Value is above zero. Otherwise Update sends Value to the shader's
 * _Value whenever it changes.
 */
using UnityEngine;

public class UIFrostedClassAnimator : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float Value;

    public bool DoesUseScreenshotBlur { get; protected set; }

    private ZalnoviaImage image;
    private float previousValue;

    private UIScreenShotBlur screenshotBlur;
    private bool didTakeScreenshotBlur;

    private void Awake()
    {
        screenshotBlur = GetComponent<UIScreenShotBlur>();

        image = GetComponent<ZalnoviaImage>();
        // A per-object copy keeps _Value changes off other images sharing the material. OnDestroy
        // frees it.
        image.material = new Material(image.material);
        previousValue = Value;
        image.material.SetFloat("_Value", Value);

        if (screenshotBlur != null)
        {
            screenshotBlur.enabled = false;
            DoesUseScreenshotBlur = true;
            this.image.enabled = false;
        }
    }

    private void OnDestroy()
    {
        Destroy(image.material);
    }

    private void Update()
    {
        if(DoesUseScreenshotBlur)
        {
            // A new capture needs Value to fall back to about zero first.
            if(!didTakeScreenshotBlur && Value > 0.0f)
            {
                didTakeScreenshotBlur = true;
                screenshotBlur.CaptureBlur();
            }
            else if(didTakeScreenshotBlur && Mathf.Approximately(Value, 0.0f))
            {
                didTakeScreenshotBlur = false;
            }

            screenshotBlur.enabled = Value > 0.0f;
        }
        else if (!Mathf.Approximately(Value, previousValue))
        {
            previousValue = Value;
            image.material.SetFloat("_Value", Value);
        }
    }
}
