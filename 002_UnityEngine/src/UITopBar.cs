/*
 * Shows the soft and premium currency from the current save and refreshes both labels whenever a
 * CurrencyChanged event arrives while the bar is shown.
 */
using TMPro;
using UnityEngine;

public class UITopBar : ZalnoviaScreenBase
{
	[SerializeField, Header("Currencies")]
	ZalnoviaTextPro m_softLabel;
	[SerializeField]
	ZalnoviaTextPro m_premiumLabel;
	RouterSubscription m_currencyChangedEventListener;

	public override void OnWillTransitionIn()
	{
		base.OnWillTransitionIn();
		m_currencyChangedEventListener = EventRouter.Global.Subscribe(new EventRouter.Handler0(RefreshCurrency), F1EventCode.CurrencyChanged);
		// Refreshed at once so the labels are correct before the first event arrives.
		RefreshCurrency();
	}

	public override void OnWillTransitionOut()
	{
		base.OnWillTransitionOut();
		m_currencyChangedEventListener.Dispose();
		// The subscription is cleared after disposal so it is not disposed a second time.
		m_currencyChangedEventListener = null;
	}

	private void RefreshCurrency()
	{
		m_softLabel.text = ZalnoviaSaveManager<Save>.Current.GetSoftCurrencyString();
		m_premiumLabel.text = ZalnoviaSaveManager<Save>.Current.GetPremiumCurrencyString();
	}

	/// <summary>
	/// Passes amt to the save's soft currency change.
	/// </summary>
	public void CheatAddSoftCurrency(int amt)
	{
		ZalnoviaSaveManager<Save>.Current.ChangeSoftCurrency(amt, string.Empty);
	}

	public void CheatAddPremiumCurrency(int amt)
	{
		ZalnoviaSaveManager<Save>.Current.ChangePremiumCurrency(amt, string.Empty);
	}
}
