using UnityEngine;

/// <summary>
/// Puts an FTUE dialog on screen at this spot. The spot is the dialog's home position, which a
/// screen can move the dialog away from and back to.
/// </summary>
public class FTUESpawner : MonoBehaviour
{
    [SerializeField]
    UIFTUEDialog m_dialogPrefab;

    public UIFTUEDialog FTUEDialog { get; private set; }

    void Awake()
    {
        FTUEDialog = Instantiate(m_dialogPrefab, transform.position, transform.rotation, transform);
    }
}
