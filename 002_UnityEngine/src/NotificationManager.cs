/*
 * Schedules local notifications when the app loses focus and handles received ones when it regains
 * it. On focus loss, unless an ad is showing, it clears pending notifications and queues one
 * free-crate reminder, chosen by whether a free crate is available now. It then queues a
 * crate-unlocked notice if a slot is in progress, and saves local prefs last.
 */
using System;

public class NotificationManager : UnityEngine.MonoBehaviour 
{
    [UnityEngine.SerializeField]
    private CrateInventory m_crateInventory;

    [UnityEngine.SerializeField]
    private ZalnoviaNotifications.ZalnoviaNotificationDef m_freeCrate;

    [UnityEngine.SerializeField]
    private ZalnoviaNotifications.ZalnoviaNotificationDef m_unclaimedFreeCrate;

    [UnityEngine.SerializeField]
    private ZalnoviaNotifications.ZalnoviaNotificationDef m_crateUnlocked;

    private void OnApplicationFocus (bool hasFocus)
    {
        if (hasFocus == false)
        {
            if (!ZalnoviaAds.IsShowingAd)
            {
                // Clearing first stops repeated focus losses from stacking earlier schedules on
                // top of the new ones.
                ZalnoviaNotifications.RemoveAllLocalNotifications();

                if (m_crateInventory.FreeCrateAvailable)
                {
                    m_freeCrate.m_sTitle = "Oops! You forgot to unlock a crate!";
                    m_freeCrate.m_sBody = "Tap to collect";
                    m_freeCrate.m_nBadgeNumber = 0;
                    m_freeCrate.m_nFireSecondsFromNow = 5;
                    ZalnoviaNotifications.AddLocalNotification(m_freeCrate);
                }
                else
                {
                    m_unclaimedFreeCrate.m_sTitle = "The free crate is waiting for you!";
                    m_unclaimedFreeCrate.m_sBody = "Tap to collect";
                    m_unclaimedFreeCrate.m_nBadgeNumber = 0;
                    // The cast truncates, so 3599.8 seconds left schedules the reminder at 3599.
                    m_unclaimedFreeCrate.m_nFireSecondsFromNow = (int) m_crateInventory.SecsTilNextFreeCrate();
                    ZalnoviaNotifications.AddLocalNotification(m_unclaimedFreeCrate);
                }

                CrateSlot inProgressSlot = m_crateInventory.InProgressSlot();
                if (inProgressSlot != null)
                {
                    // Seconds left until the slot's unlock date, truncated: an unlock due 90.7 s
                    // from now fires at 90, and a date already passed gives a negative value.
                    int nCrateFireSecs = (int) (inProgressSlot.m_unlockDate - DateTime.Now).TotalSeconds;
                    m_crateUnlocked.m_sTitle = string.Format("{0} crate unlocked!", inProgressSlot.m_crateType.ToString());
                    m_crateUnlocked.m_sBody = "Tap to collect";
                    m_crateUnlocked.m_nBadgeNumber = 0;
                    m_crateUnlocked.m_nFireSecondsFromNow = nCrateFireSecs;
                    ZalnoviaNotifications.AddLocalNotification(m_crateUnlocked);
                }

                // Saved after scheduling, while focus is lost.
                ZalnoviaPlayerPrefs.LocalPrefs.Save(true);
            }            
        }        
        else
        {
            ZalnoviaNotifications.ProcessReceivedNotifications();
        }
    }
}
