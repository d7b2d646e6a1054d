/*
 * Checks that a soft-currency change is both written to disk and routed once as CurrencyChanged,
 * starting from a fresh local save.
 */
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest
{
    [Fact]
    public void CurrencyChangeIsSavedToDiskAndRouted()
    {
        ZalnoviaSaveManager<Save>.Create<SaveManager>();
        ZalnoviaSaveManager<Save>.ResetLocal(SaveManager.k_saveName);
        int routed = 0;
        RouterSubscription subscription = EventRouter.Global.Subscribe(new EventRouter.Handler0(() => routed++), F1EventCode.CurrencyChanged);
        int before = SaveManager.Current.SoftCurrency;

        SaveManager.Current.ChangeSoftCurrency(250, "RaceWinnings");
        // Zeroing the value in memory and then loading from disk shows the 250 came from the saved
        // file and not from the live object.
        SaveManager.Current.SoftCurrency = 0;
        Assert.True(ZalnoviaSaveManager<Save>.LoadlLocal(SaveManager.k_saveName));

        Assert.Equal(before + 250, SaveManager.Current.SoftCurrency);
        Assert.Equal(1, routed);
        subscription.Dispose();
    }
}
