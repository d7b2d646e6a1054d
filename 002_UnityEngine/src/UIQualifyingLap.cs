/*
 * Holds serialized references to one qualifying lap row's widgets: lap, tyre icon, aero, gears and
 * gap. It declares no methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIQualifyingLap : MonoBehaviour
{
    [SerializeField]
    private ZalnoviaText m_lap;

    [SerializeField]
    private UITyreIcon m_tyreIcon;

    [SerializeField]
    private ZalnoviaText m_aero;

    [SerializeField]
    private ZalnoviaText m_gears;

    [SerializeField]
    private ZalnoviaText m_gap;
}
