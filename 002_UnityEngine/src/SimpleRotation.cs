/*
 * Spins the transform each frame by m_rotationRate Euler degrees per second of scaled time.
 */
using UnityEngine;

public class SimpleRotation : MonoBehaviour
{
    [SerializeField]
    Vector3 m_rotationRate = Vector3.zero;

    private void Update()
    {
        this.transform.Rotate(m_rotationRate * Time.deltaTime);
    }
}
