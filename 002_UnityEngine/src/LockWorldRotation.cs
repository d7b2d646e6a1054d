/*
 * Every frame sets the object's world rotation to m_worldEulerAngles, whatever rotation its parent
 * has.
 */
using UnityEngine;

public class LockWorldRotation : MonoBehaviour
{
    public Vector3      m_worldEulerAngles  = Vector3.zero;

    void Update()
    {
        transform.rotation  = Quaternion.Euler(m_worldEulerAngles);
    }
}
