/*
 * Drives one crate-slot tile. While the tile is enabled, a coroutine calls Refresh once a second.
 * Refresh reads the slot from the inventory, turns all five state objects off, and then turns on
 * one of them: empty, ready, unlocking, locked or unlockable. Clicking a filled slot routes to the
 * open-crate screen if the slot is unlocked, and to the crate info popup otherwise. Both routes
 * pass m_slotIndex, which is a public field set from outside this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICrateSlot : MonoBehaviour
{
    [SerializeField]
    private ZalnoviaTextPro m_statusLabel;

    [SerializeField]
    private ZalnoviaTextPro m_unlockStateLabel;

    [SerializeField]
    private CountdownTimer m_timer;

    [SerializeField]
    private GameObject m_topBar;

    [SerializeField]
    private GameObject m_hurryPrice;

    [SerializeField]
    private ZalnoviaTextPro m_hurryPriceLabel;

    [SerializeField]
    private CrateInventory m_crateInventory;

    [SerializeField]
    private ZalnoviaImage m_buttonImage;

    [SerializeField]
    private UICrateIcon m_crateIcon;

    [SerializeField]
    private GameObject m_stateEmpty;

    [SerializeField]
    private GameObject m_stateLocked;

    [SerializeField]
    private GameObject m_stateUnlockable;

    [SerializeField]
    private GameObject m_stateUnlocking;

    [SerializeField]
    private GameObject m_stateReady;

    [SerializeField]
    private ZalnoviaTextPro m_seriesNameLocked;

    [SerializeField]
    private ZalnoviaTextPro m_timeToUnlockLocked;

    [SerializeField]
    private ZalnoviaTextPro m_seriesNameUnlockable;

    [SerializeField]
    private ZalnoviaTextPro m_timeToUnlockUnlockable;

    public int m_slotIndex;

    private void Awake()
    {
        // This replaces any icon assigned in the inspector with the first UICrateIcon found on
        // this object or its active children.
        m_crateIcon = GetComponentInChildren<UICrateIcon>();
    }

    private void OnEnable()
    {
        // A new loop starts on every enable, and OnDisable stops all coroutines, so toggling the
        // tile never leaves two loops running.
        StartCoroutine(EverySecond());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator EverySecond()
    {
        while (true)
        {
            Refresh();
            // The wait uses real time, so the countdown keeps refreshing while Time.timeScale is
            // 0.
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    public void OnClick()
    {
        CrateSlot crateSlot = m_crateInventory.GetCrateInSlot(m_slotIndex);
        // Clicking an empty slot does nothing.
        if (crateSlot != null)
        {
            if (crateSlot.Unlocked)
            {
                Debug.Log("go to open crate screen");
                EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.OpenCrateScreen, m_slotIndex);
            }
            else
            {
                EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenPopup, PopupNames.CrateInfoPopup, m_slotIndex);
            }
        }
    }

    public void Refresh()
    {
        CrateSlot crateSlot = m_crateInventory.GetCrateInSlot(m_slotIndex);

        // Every state is cleared first so that only the branch below can leave one state active.
        m_stateEmpty.SetActive(false);
        m_stateLocked.SetActive(false);
        m_stateUnlockable.SetActive(false);
        m_stateUnlocking.SetActive(false);
        m_stateReady.SetActive(false);

        if (crateSlot == null)
        {
            m_stateEmpty.SetActive(true);
            m_crateIcon.CrateType = CrateType.None;
        }
        else
        {
            // The timer target is set for every filled slot, including states where the timer
            // object is hidden.
            m_timer.TargetDate = crateSlot.m_unlockDate;
            m_crateIcon.CrateType = crateSlot.m_crateType;

            if (crateSlot.Unlocked)
            {
                m_stateReady.SetActive(true);
            }
            else if (crateSlot.IsUnlocking)
            {
                m_stateUnlocking.SetActive(true);
                // The hurry price is rewritten every second, so it follows any change in
                // HurryCost.
                m_hurryPriceLabel.text = crateSlot.HurryCost.ToString();
            }
            else if (m_crateInventory.IsUnlocking())
            {
                // state is locked
                m_stateLocked.SetActive(true);
                // This branch runs when this slot is neither unlocked nor unlocking but the
                // inventory reports an unlock in progress. The series name is a fixed string.
                m_seriesNameLocked.text = "Series 1";
                System.TimeSpan unlockTime = CrateSlot.OpeningTime(crateSlot.m_crateType);
                // This uses the same hour and minute format as the popup: 45 minutes shows "45m"
                // and 3 hours shows "3h".
                if (unlockTime.TotalHours >= 1)
                {
                    m_timeToUnlockLocked.text = unlockTime.TotalHours + "h";
                }
                else
                {
                    m_timeToUnlockLocked.text = unlockTime.TotalMinutes + "m";
                }
            }
            else
            {
                // state is unlockable
                m_stateUnlockable.SetActive(true);
                m_seriesNameUnlockable.text = "Series 1";
                System.TimeSpan unlockTime = CrateSlot.OpeningTime(crateSlot.m_crateType);
                if (unlockTime.TotalHours >= 1)
                {
                    m_timeToUnlockUnlockable.text = unlockTime.TotalHours + "h";
                }
                else
                {
                    m_timeToUnlockUnlockable.text = unlockTime.TotalMinutes + "m";
                }
            }
        }
    }
}
