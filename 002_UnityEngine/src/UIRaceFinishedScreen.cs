/*
 * Switches the race results screen between a drivers view and a teams view. Each view is a
 * GameObject plus an Animator driven by an "On" bool. ShowDrivers and ShowTeams each leave exactly
 * one view active, and transition in starts on drivers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRaceFinishedScreen : ZalnoviaScreenBase
{
    [Header("Race Finished Screen")]
    [Header("Teams")]
    [SerializeField]
    private GameObject m_teams;

    [SerializeField]
    private Animator m_teamsAnimator;

    [Header("Drivers")]
    [SerializeField]
    private GameObject m_drivers;

    [SerializeField]
    private Animator m_driversAnimator;

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        ShowDrivers();
    }

    public void ShowDrivers()
    {
        m_drivers.SetActive(true);
        // "On" must match the bool parameter name in both animator controllers.
        m_driversAnimator.SetBool("On", true);
        m_teams.SetActive(false);
        m_teamsAnimator.SetBool("On", false);
    }

    public void ShowTeams()
    {
        m_drivers.SetActive(false);
        m_driversAnimator.SetBool("On", false);
        m_teams.SetActive(true);
        m_teamsAnimator.SetBool("On", true);
    }
}
