/*
 * Each time the object is enabled, it snaps the scale to startScale, waits delay real seconds,
 * then moves it to endScale over duration in unscaled time. Disabling stops the tween where it is.
 */
using UnityEngine;
using System.Collections;

public class SimpleScaleTween : MonoBehaviour
{
    public float delay;

    public Vector3 startScale = Vector3.one;
    public Vector3 endScale = Vector3.one;

    public float duration = 1.0f;

    private void OnEnable()
    {
        StartCoroutine(tweenScale());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator tweenScale()
    {
        float elapsed = 0f;

        this.transform.localScale = startScale;
        yield return new WaitForSecondsRealtime(delay);

        while (elapsed < duration)
        {
            yield return new WaitForEndOfFrame();
            elapsed += Time.unscaledDeltaTime;
            this.transform.localScale = Vector3.Lerp(startScale, endScale, elapsed / duration);
        }

        // With duration 0 the loop is skipped and the scale jumps straight to endScale here.
        this.transform.localScale = endScale;
    }
}
