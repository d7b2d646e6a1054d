/*
 * Two-tab popup that switches between a drivers panel and a teams panel. Each Show method sets one
 * tab's On bool, clears the other's and activates only the matching panel. Awake opens the drivers
 * tab, so the popup starts there.
 */
using UnityEngine;

public class UIRankingsPopup : ZalnoviaScreenBase
{
    [Header("Ranking Screen")]
    [SerializeField]
    private ZalnoviaAnimatedUI m_tabDrivers = null;
    [SerializeField]
    private GameObject m_panelDrivers = null;


    [SerializeField]
    private ZalnoviaAnimatedUI m_tabTeams = null;
    [SerializeField]
    private GameObject m_panelTeams = null;

    protected override void Awake()
    {
        base.Awake();

        ShowDrivers();

    }

    public void ShowDrivers()
    {
        m_tabDrivers.SetBool("On", true);
        m_tabTeams.SetBool("On", false);

        m_panelDrivers.SetActive(true);
        m_panelTeams.SetActive(false);
    }

    public void ShowTeams()
    {
        m_tabDrivers.SetBool("On", false);
        m_tabTeams.SetBool("On", true);

        m_panelDrivers.SetActive(false);
        m_panelTeams.SetActive(true);
    }
}
