/*
 * Captures the camera's rendered image into a smaller render texture and blurs it, for other code
 * to read through the RenderTexture property. The component stays disabled except during
 * CaptureBlur, whose coroutine enables it for three frames. On each of those frames OnRenderImage
 * copies the frame, blurs the copy and passes the original image through unchanged. The component
 * must sit on a Camera; the texture is created in Awake and destroyed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIScreenShotBlur : MonoBehaviour
{
    [SerializeField]
    private Material m_blurMaterial = null;
    [SerializeField]
    private float m_blurDarken = 0.05f;
    [SerializeField]
    private float m_blurStartRadius = 0.0035f;

    private RenderTexture m_renderTexture = null;
    private int m_renderTextureSize = 512;

    private void Awake()
    {
        if (GetComponent<Camera>() != null)
        {
            // The width is fixed at 512 and the height follows the screen aspect, so a 1920x1080
            // screen gives 512x288.
            m_renderTexture = new RenderTexture(m_renderTextureSize, Mathf.RoundToInt(m_renderTextureSize * Screen.height * 1.0f / Screen.width), 24, RenderTextureFormat.ARGB32);
            if (m_renderTexture != null)
            {
                m_renderTexture.Create();
            }
            else
            {
                Debug.LogError("UIScreenShotBlur unable to create the blur render texture!");
            }
        }
        else
        {
            Debug.LogError("UIScreenshotBlur should be attached to the Camera that will perform the capture!");
        }

        // Starts disabled because Unity calls OnRenderImage only on enabled components, so no blur
        // runs until CaptureBlur.
        this.enabled = false;
    }

    private void OnDestroy()
    {
        if (m_renderTexture != null)
        {
            Destroy(m_renderTexture);
            m_renderTexture = null;
        }
    }

    public RenderTexture RenderTexture
    {
        get { return m_renderTexture; }
    }

    public void CaptureBlur()
    {
        // Does nothing when no texture was created, as happens when the component is not on a
        // camera.
        if (m_renderTexture != null)
        {
            StartCoroutine(DoCaptureBlur());
        }
    }

    IEnumerator DoCaptureBlur()
    {
        this.enabled = true;

        yield return null;
        yield return null;
        yield return null;

        this.enabled = false;
    }

    void OnRenderImage(RenderTexture source, RenderTexture dest)
    {
        source.filterMode = FilterMode.Bilinear;

        int rtW = m_renderTexture.width;
        int rtH = m_renderTexture.height;
        // The blur passes run at a quarter of the texture size, for example 128x72 for a 512x288
        // texture.
        RenderTexture tmp0 = RenderTexture.GetTemporary(rtW / 4, rtH / 4, 0, source.format);
        RenderTexture tmp1 = RenderTexture.GetTemporary(rtW / 4, rtH / 4, 0, source.format);
        tmp0.filterMode = FilterMode.Bilinear;
        tmp1.filterMode = FilterMode.Bilinear;

        m_blurMaterial.SetFloat("_Darken", m_blurDarken);
        m_blurMaterial.SetFloat("_Radius", m_blurStartRadius);

        Graphics.Blit(source, m_renderTexture);

        // Three rounds of passes 0 and 1 run, with the radius doubling each round: 0.0035, 0.007
        // and 0.014 for the default start radius.
        Graphics.Blit(m_renderTexture, tmp0, m_blurMaterial, 0);
        Graphics.Blit(tmp0, tmp1, m_blurMaterial, 1);

        m_blurMaterial.SetFloat("_Radius", m_blurStartRadius * 2f);

        Graphics.Blit(tmp1, tmp0, m_blurMaterial, 0);
        Graphics.Blit(tmp0, tmp1, m_blurMaterial, 1);

        m_blurMaterial.SetFloat("_Radius", m_blurStartRadius * 4f);

        Graphics.Blit(tmp1, tmp0, m_blurMaterial, 0);
        Graphics.Blit(tmp0, tmp1, m_blurMaterial, 1);

        Graphics.Blit(tmp1, m_renderTexture);

        // The unblurred source goes to dest, so the visible frame is not changed by the capture.
        Graphics.Blit(source, dest);

        // The temporary textures are released on every call.
        RenderTexture.ReleaseTemporary(tmp0);
        RenderTexture.ReleaseTemporary(tmp1);
    }
}
