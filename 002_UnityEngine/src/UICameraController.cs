using UnityEngine;

/// <summary>
/// Sits on the UI camera and shares it, so world markers can be projected back onto the UI plane.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UICameraController : MonoBehaviour
{
    public static Camera Camera { get; private set; }

    void Awake()
    {
        Camera = GetComponent<Camera>();
    }
}
