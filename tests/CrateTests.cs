using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CrateTests : EngineTest
{
    /// <summary>
    /// Boots past the tutorial with the save as the edit leaves it.
    /// </summary>
    internal static void BootHome(Action<Save> edit)
    {
        Boot();
        SaveManager.Current.m_ftueStep = (int)FTUEStep.Ended;
        edit(SaveManager.Current);
        SaveManager.Save();
        Boot();
    }

    [Fact]
    public void StartedAndHurriedCrateOpensAndItsPrizesLandInTheSave()
    {
        BootHome(save =>
        {
            save.m_crateSlots[0] = new CrateSlot(CrateType.Standard);
            save.PremiumCurrency = 20;
        });
        int routed = 0;
        RouterSubscription cardsChanged = EventRouter.Global.Subscribe(new EventRouter.Handler0(() => routed++), F1EventCode.CardsChanged);

        Host.Execute("tap CrateSlot1");
        Host.Execute("tap StartUnlockButton");
        Assert.True(SaveManager.Current.m_crateSlots[0].IsUnlocking);
        Host.Execute("tap UnlockNowButton");
        cardsChanged.Dispose();

        // Three hours less a moment cost 179 / 20 + 1; a standard crate's three prizes leave no
        // room for premium currency.
        Assert.Equal(20 - 9, SaveManager.Current.PremiumCurrency);
        Assert.IsType<UIOpenCrateScreen>(CurrentScreen);
        Assert.Equal(1, routed);
        for (int i = 0; i < 4; i++)
        {
            Host.Execute("tap TapScreenButton");
        }
        Assert.IsType<UIHomeScreen>(CurrentScreen);

        // On disk: the slot empty, the five cards added, and 200 coins unless a bonus epic card
        // pushed the coins out.
        Assert.True(ZalnoviaSaveManager<Save>.LoadlLocal(SaveManager.k_saveName));
        Save saved = SaveManager.Current;
        Assert.Null(saved.m_crateSlots[0]);
        Assert.Equal(5, saved.m_cards.Values.Sum());
        Assert.Contains(saved.SoftCurrency, new[] { 0, 200 });
    }

    [Fact]
    public void EachCurrencyPrizeCountsUpFromItsOwnStart()
    {
        BootHome(save =>
        {
            save.m_crateSlots[0] = new CrateSlot(CrateType.Epic);
            save.m_crateSlots[0].StartOpening();
            save.m_crateSlots[0].m_unlockDate = DateTime.Now.AddMinutes(-1);
        });
        Host.Execute("tap CrateSlot1");
        Assert.IsType<UIOpenCrateScreen>(CurrentScreen);

        // An epic crate gives coins, then premium currency: that one counts up from none.
        Host.Execute("tap TapScreenButton");
        Host.Execute("wait 2");
        Host.Execute("tap TapScreenButton");
        Assert.Equal("0", CurrentScreen.transform.Find("PrizeNumberText").GetComponent<ZalnoviaText>().text);
    }

    // A drop multiplier that rounds every card down leaves only currency to give: fewer prizes.
    [Fact]
    public void ACrateWithNoCardsLeftAfterTheMultiplierGivesWhatItHas()
    {
        CrateDefinition pole = Resources.Load<CrateDefinition>("Data/Crates/Pole");
        var generate = System.Threading.Tasks.Task.Run(() => pole.GeneratePrizeList(0.2f));

        Assert.True(generate.Wait(10000));
        Assert.Equal(new[] { "CASH" }, generate.Result.Select(p => p.prize));
    }

    [Fact]
    public void HurryWithoutEnoughPremiumCurrencyIsRefused()
    {
        BootHome(save =>
        {
            save.m_crateSlots[0] = new CrateSlot(CrateType.Gold);
            save.m_crateSlots[0].StartOpening();
            save.PremiumCurrency = 3;
        });

        Host.Execute("tap CrateSlot1");
        Host.Execute("tap UnlockNowButton");

        Assert.Equal(3, SaveManager.Current.PremiumCurrency);
        Assert.True(SaveManager.Current.m_crateSlots[0].IsUnlocking);
        Assert.IsType<UICrateInfoPopup>(ZalnoviaScreenManager.OpenPopups.Single());
        Assert.IsType<UIHomeScreen>(CurrentScreen);
    }

    [Fact]
    public void CrateWonWithEverySlotFullIsLost()
    {
        CrateType[] full = { CrateType.Gold, CrateType.Epic, CrateType.Gold, CrateType.Epic };
        BootHome(save =>
        {
            save.m_crateSlots = full.Select(type => new CrateSlot(type)).ToArray();
            // The offer's third ad gives 200 coins and a standard crate.
            save.m_wteIndex = 2;
            save.m_nextWTEResetTime = DateTime.Now.AddHours(1);
        });
        string error = null;
        Application.LogCallback onLog = (message, stack, type) => error = type == LogType.Error ? message : error;
        Application.logMessageReceived += onLog;

        Host.Execute("tap WTEButton");
        Application.logMessageReceived -= onLog;

        Assert.Equal("No space to add crate", error);
        Assert.Equal(full, SaveManager.Current.m_crateSlots.Select(slot => slot.m_crateType));
        Assert.Equal(200, SaveManager.Current.SoftCurrency);
        Assert.Equal(3, SaveManager.Current.m_wteIndex);
    }
}
