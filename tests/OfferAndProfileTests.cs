/*
 * Checks the watch-to-earn offer, the notifications scheduled when the game loses focus, and that
 * a changed player name persists. Each test boots to the home screen with an edited save, drives
 * taps and waits through the host, and then reads the save and the open popups.
 */
using System;
using System.Linq;
using Xunit;

public class OfferAndProfileTests : EngineTest
{
    [Fact]
    public void WatchedAdGrantsItsRewardOnceAndTheOfferMovesOn()
    {
        CrateTests.BootHome(save => { });

        // The first ad gives 100 coins, the second 5 premium, the third a crate and 200 coins.
        Host.Execute("tap WTEButton");
        // The wait lets the ad play out before the reward is read.
        Host.Execute("wait 1");
        Assert.Equal(100, SaveManager.Current.SoftCurrency);
        Assert.Equal(1, SaveManager.Current.m_wteIndex);

        // A double tap plays one ad and gives one reward.
        UIWTEPopup popup = ZalnoviaScreenManager.OpenPopups.OfType<UIWTEPopup>().Single();
        // Two calls before the wait: the second must not play another ad, so only the premium
        // reward lands and the index moves by one.
        popup.WatchNextVideo();
        popup.WatchNextVideo();
        Host.Execute("wait 1");
        Assert.Equal(100, SaveManager.Current.SoftCurrency);
        Assert.Equal(5, SaveManager.Current.PremiumCurrency);
        Assert.Equal(2, SaveManager.Current.m_wteIndex);

        // This reward is read without a wait, straight after the tap.
        Host.Execute("tap WatchNextButton");
        Assert.Equal(300, SaveManager.Current.SoftCurrency);
        Assert.Equal(CrateType.Standard, SaveManager.Current.m_crateSlots[0].m_crateType);
        Assert.Equal(3, SaveManager.Current.m_wteIndex);
        Host.Execute("tap CloseButton");
        Host.Execute("wait 1");
        // After the third ad the offer button on the home screen is hidden.
        Assert.False(CurrentScreen.transform.Find("WTEButton").gameObject.activeSelf);
    }

    [Fact]
    public void LosingFocusWithACrateUnlockingSchedulesItsNotification()
    {
        CrateTests.BootHome(save =>
        {
            save.m_crateSlots[1] = new CrateSlot(CrateType.Gold);
            save.m_crateSlots[1].StartOpening();
            save.m_nextFreeCrateTime = DateTime.Now.AddHours(1);
        });

        Host.Execute("focus off");

        ZalnoviaNotifications.ZalnoviaNotificationDef[] scheduled = ZalnoviaNotifications.Scheduled.ToArray();
        Assert.Equal(2, scheduled.Length);
        // The free crate due in an hour comes first, with up to 10 seconds allowed to have passed;
        // the gold crate unlocking comes second, eight hours out.
        Assert.InRange(scheduled[0].m_nFireSecondsFromNow, 3590, 3600);
        Assert.Equal("Gold crate unlocked!", scheduled[1].m_sTitle);
        Assert.InRange(scheduled[1].m_nFireSecondsFromNow, 8 * 3600 - 10, 8 * 3600);
    }

    [Fact]
    public void ChangedNameSurvivesARestart()
    {
        CrateTests.BootHome(save => { });

        Host.Execute("tap ProfileButton");
        Host.Execute("type NameInput Speedy Sam");
        // Nothing is saved explicitly before the restart, so the name must already have been saved
        // when it was typed.
        Boot();

        Assert.Equal("Speedy Sam", SaveManager.Current.m_playerName);
        UIPlayerBar bar = ZalnoviaScreenManager.OpenOverlays.OfType<UIPlayerBar>().Single();
        Assert.Equal("Speedy Sam", bar.transform.Find("PlayerNameText").GetComponent<ZalnoviaTextPro>().text);
    }
}
