/*
 * Shows a driver or car-component card from the popup's data and lets the player compare, equip
 * and upgrade it against the player team's loadout. RefreshContent fetches the loadout and resets
 * the chosen slot before base handling; OnDataReceived writes the card name, and refresh re-runs
 * Select with the remembered slot. Select shows a single view when the card is already equipped
 * and a side-by-side comparison otherwise, and stores the slot that OnReplace and UpgradeEquipped
 * later use. Replacing and both upgrade paths end in SaveLoadout; upgrades swap in next-level data
 * from the card library and redraw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for stats of a driver or car component
/// </summary>

public class UICardStatsPopup : UICardInfoPopup<UICardStatsPopup.Data>
{
	public class Data : UICardInfoPopup.Data
	{
		public Data(LocalisationKeys title, LocalisationKeys body)
			:base(title, body){}
	}

	// Inspector
	// ===========================================================================================
	[Header("Driver Popup")]
	[SerializeField] private UICardStats m_equippedStats;
	[SerializeField] private UICardStats m_selectedStats;
	[SerializeField] private UICardStats m_comparisonStats;
	[SerializeField] private UICardStats m_statBackgrounds;

	// Member Variables
	// ===========================================================================================
	private TeamLoadout m_teamLoadout;
	private int m_selectedIndex;

	// Public functions
	// ===========================================================================================
	public bool HasDriverData
	{
		get{ return m_data.m_driver != null; }
	}

	public bool HasComponentData
	{
		get{ return m_data.m_component != null; }
	}

	public override void RefreshContent(object payload)
	{
		// Both are set before base.RefreshContent, so anything it triggers works against the
		// current loadout and slot 0.
		m_teamLoadout = SeriesList.Instance.GetTeamLoadout(Team.Player);
		m_selectedIndex = 0;

		base.RefreshContent(payload);
	}

	/// <summary>
	/// Setup the popup
	/// </summary>
	protected override void OnDataReceived(UICardStatsPopup.Data data)
	{
		base.OnDataReceived(data);

		// Setup names
		string first = string.Empty;
		string last = string.Empty;
		if( HasDriverData )
		{
			// Parse names
			DriversData driver = m_data.m_driver;
			// Only the first two space-separated words are used: "A B C" gives first "A" and last
			// "B", and a one-word name leaves last empty.
			string[] names = driver.Name.Split(' ');
			first = names.Length > 0 ? names[0] : string.Empty;
			last = names.Length > 1 ? names[1] : string.Empty;
		}
		// This block runs after the driver block, so if the data holds both, the component's name
		// is the one shown.
		if( HasComponentData )
		{
			// Parse names
			CarComponent component = m_data.m_component;
			string[] name = component.Name.Split(' ');
			first = name.Length > 0 ? name[0] : string.Empty;
			last = name.Length > 1 ? name[1] : string.Empty;
		}
		m_cardName.text = string.Format( m_nameFormat, first, last );

		// Slot tabs apply only to drivers, who have two slots; components have one equipped item
		// per type.
		m_loadoutTabs.SetActive( HasDriverData );
	}

	protected override void refresh()
	{
		base.refresh();
		Select( m_selectedIndex );
	}

	/// <summary>
	/// Select how to show and what to do with the selected component
	/// </summary>
	/// <param name="index">0: For first car slot, 1: For second car slot</param>
	public void Select( int index )
	{
		if( HasDriverData )
		{
			DriversData driver = m_data.m_driver;
			// Equipped means the Guid matches either slot, so any level of the same driver counts
			// as equipped.
			bool equippedCard = m_teamLoadout.Driver1.Guid == driver.Guid || m_teamLoadout.Driver2.Guid == driver.Guid;
			m_singleView.SetActive( equippedCard );
			m_comparisonView.SetActive( !equippedCard );
			
			// Single card view
			if( equippedCard )
			{
				m_equippedStats.Show<DriversData>(driver, null);
				ShowDriverInfo(driver, m_card, m_upgradeTip, m_upgradeButton);
				m_card.SetCardName(string.Empty);
				// Slot label for the single view: "1" when the driver is in slot one, otherwise
				// "2".
				string carName = driver.Guid == m_teamLoadout.Driver1.Guid ? "1" : "2";
				m_additionalInfo.text = ZalnoviaText.Localise(LocalisationKeys.CARD_STATS_POPUP_CAR_NAME, carName);
			}
			// Comparison card view
			else
			{
				// Show selected driver in card 1
				ShowDriverInfo(driver, m_selectedCard, m_upgradeTipSelected, m_upgradeButtonSelected);
				// Show the driver being replaced in card 2
				DriversData equipped = null;
				// Index 0 compares against slot one and 1 against slot two; any other value leaves
				// equipped null.
				switch(index)
				{
				case 0:
					equipped = m_teamLoadout.Driver1;
					break;
					
				case 1:
					equipped = m_teamLoadout.Driver2;
					break;
					
				default:
					break;
				}
				ShowDriverInfo(equipped, m_comparisonCard, m_upgradeTipEquipped, m_upgradeButtonEquipped);
				// The selected card's stats are drawn against the equipped one. The comparison
				// panel shows the equipped stats alone, and the backgrounds receive no data.
				m_selectedStats.Show( driver, equipped );
				m_comparisonStats.Show<DriversData>( equipped, null );
				m_statBackgrounds.Show<DriversData>( null, null );
				m_additionalInfo.text = string.Empty;
			}

			// Setup tabs
			for( int i = 0; i < m_loadoutTabAnimators.Length; i++ )
			{
				ZalnoviaAnimatedUI tab = m_loadoutTabAnimators[i];
				// Only the tab at position index is switched on; every other tab is switched off.
				bool isSelected = i == index;
				tab.SetBool( "On", isSelected );
			}
		}
		if( HasComponentData )
		{
			CarComponent component = m_data.m_component;
			CarComponentType componentType = m_data.m_componentType;
			CarLoadout carLoadout = m_teamLoadout.Car;
			// Components compare through the car loadout, which holds one item per component type.
			// The comparison card therefore shows whatever currently fills this type.
			bool equipped = carLoadout.isEquipped(component);
			m_singleView.SetActive( equipped );
			m_comparisonView.SetActive( !equipped );
			
			// Single card view
			if( equipped )
			{
				m_equippedStats.Show<CarComponent>(component, null);
				ShowComponentInfo(component, componentType, m_card, m_upgradeTip, m_upgradeButton);
				m_card.SetCardName(string.Empty);
				m_additionalInfo.text = ZalnoviaText.Localise(LocalisationKeys.CARD_STATS_POPUP_ASSIGNED);
			}
			// Comparison card view
			else
			{
				// Show selected component in card 1
				ShowComponentInfo(component, componentType, m_selectedCard, m_upgradeTipSelected, m_upgradeButtonSelected);
				// Show the component being replaced in card 2
				CarComponent equippedComponent = carLoadout.GetEquippedItem( componentType );
				ShowComponentInfo(equippedComponent, componentType, m_comparisonCard, m_upgradeTipEquipped, m_upgradeButtonEquipped);
				m_selectedStats.Show( component, equippedComponent );
				m_comparisonStats.Show<CarComponent>( equippedComponent, null );
				m_statBackgrounds.Show<CarComponent>( null, null );
				m_additionalInfo.text = string.Empty;
			}
		}

		// Stored last so that refresh, OnReplace and UpgradeEquipped reuse the slot the player
		// picked.
		m_selectedIndex = index;
	}

	/// <summary>
	/// Display the driver card and info
	/// </summary>
	/// <param name="driver">Driver data for card</param>
	private void ShowDriverInfo(DriversData driver, UILootCard card, ZalnoviaText upgradeTip, UIButtonSpawner upgradeButton)
	{
		int cards = m_cardInventory.GetCards(driver.Guid);
		int level = m_cardInventory.GetLevel(driver.Guid);
		int cardsToUpgrade = driver.CardsToUpgrade;
		int coinsToUpgrade = driver.CoinsToUpgrade;
		// An upgrade needs a positive card cost and enough cards; a cost of 0 means the item
		// cannot be upgraded further.
		bool canUpgrade = cardsToUpgrade > 0 && cards >= cardsToUpgrade;
		card.SetDriver(driver, cards, level);

		upgradeButton.gameObject.SetActive(canUpgrade);
		upgradeTip.gameObject.SetActive(!canUpgrade);
		if( canUpgrade )
		{
			// The button gets the player's current soft currency alongside the coin cost.
			upgradeButton.SetupPurchase( ZalnoviaSaveManager<Save>.Current.SoftCurrency, coinsToUpgrade, Palette.Instance.SoftCurrencyImage );
		}
		else if( driver.CardsToUpgrade == 0 )
		{
			upgradeTip.text = ZalnoviaText.Localise( LocalisationKeys.POPUP_NO_MORE_UPGRADES );
		}
		else
		{
			// Example: 3 cards held against a cost of 5 shows 2 cards required.
			int cardsRequired = cardsToUpgrade - cards;
			upgradeTip.text = ZalnoviaText.Localise( LocalisationKeys.POPUP_CARDS_REQUIRED_FOR_UPGRADE, cardsRequired );
		}
	}

	/// <summary>
	/// Display the comoponent card and info
	/// </summary>
	/// <param name="component">Componet data for card</param>
	/// <param name="componentType">Component data type</param>
	private void ShowComponentInfo(CarComponent component, CarComponentType componentType, UILootCard card, ZalnoviaText upgradeTip, UIButtonSpawner upgradeButton)
	{
		// Same rules as ShowDriverInfo, applied to a component card together with its type.
		int cards = m_cardInventory.GetCards(component.Guid);
		int level = m_cardInventory.GetLevel( component.Guid );
		int cardsToUpgrade = component.CardsToUpgrade;
		int coinsToUpgrade = component.CoinsToUpgrade;
		bool canUpgrade = cardsToUpgrade > 0 && cards >= cardsToUpgrade;
		card.SetItem(component, componentType, cards, level);

		upgradeButton.gameObject.SetActive( canUpgrade );
		upgradeTip.gameObject.SetActive( !canUpgrade );
		if( canUpgrade )
		{
			upgradeButton.SetupPurchase( ZalnoviaSaveManager<Save>.Current.SoftCurrency, coinsToUpgrade, Palette.Instance.SoftCurrencyImage );
		}
		else if( component.CardsToUpgrade == 0 )
		{
			upgradeTip.text = ZalnoviaText.Localise(LocalisationKeys.POPUP_NO_MORE_UPGRADES);
		}
		else
		{
			int cardsRequired = cardsToUpgrade - cards;
			upgradeTip.text = ZalnoviaText.Localise(LocalisationKeys.POPUP_CARDS_REQUIRED_FOR_UPGRADE, cardsRequired);
		}
	}

	public void OnReplace()
	{
		// Uses the slot last chosen in Select, which is 0 after RefreshContent.
		replaceSlot( m_selectedIndex );
	}

	/// <summary>
	/// Replace a driver and/or car component from loadout
	/// </summary>
	/// <param name="slot">0: Driver 1, 1: Driver 2</param>
	private void replaceSlot(int slot)
	{
		// Set member
		if( HasDriverData )
		{
			DriversData driver = m_data.m_driver;
			switch( slot )
			{
			case 0:
				// If the driver already sits in the other slot, the two drivers swap. For example,
				// placing slot-two driver D into slot one moves the old slot-one driver to slot
				// two, so D is never in both.
				if( m_teamLoadout.Driver2.Guid == driver.Guid )
				{
					m_teamLoadout.Driver2 = m_teamLoadout.Driver1;
				}
				m_teamLoadout.Driver1 = driver;
				break;

			case 1:
				if( m_teamLoadout.Driver1.Guid == driver.Guid )
				{
					m_teamLoadout.Driver1 = m_teamLoadout.Driver2;
				}
				m_teamLoadout.Driver2 = driver;
				break;

			default:
				// Only slots 0 and 1 exist; for any other slot this logs an error, but the loadout
				// is still saved and the popup closed.
				Debug.LogError("Can't assign driver to slot "+slot);
				break;
			}
		}
		if( HasComponentData )
		{
			// Set member
			CarComponent component = m_data.m_component;
			CarComponentType componentType = m_data.m_componentType;
			CarLoadout carLoadout = m_teamLoadout.Car;
			// For components the slot is ignored; the item replaces whatever is equipped for its
			// type.
			carLoadout.SetEquippedItem( component, componentType );
		}

		// Close popup and save
		SaveLoadout();
		// The save and LoadoutChanged event happen before the popup closes.
		Close();
	}

	public void UpgradeSelected()
	{
		if( HasDriverData )
		{
			DriversData driver = m_data.m_driver;
			string guid = driver.Guid;
			// Costs are taken from the current level's data before the inventory upgrade.
			int cardsToUpgrade = driver.CardsToUpgrade;
			int coinsToUpgrade = driver.CoinsToUpgrade;
			UpgradeItem( guid, cardsToUpgrade, coinsToUpgrade );
			// The next level is looked up by Guid and Level + 1. It replaces the loadout slot
			// holding this driver, if any, so the loadout's stored data matches the new level.
			DriversData upgradedDriver = m_cardLibrary.GetDriver( guid, driver.Level + 1 );
			// Upgrade loadout if this driver is equipped
			if( driver.Guid == m_teamLoadout.Driver1.Guid )
			{
				m_teamLoadout.Driver1 = upgradedDriver;
			}
			else if( driver.Guid == m_teamLoadout.Driver2.Guid )
			{
				m_teamLoadout.Driver2 = upgradedDriver;
			}
			// Pointing the popup data at the upgraded driver makes refresh draw the new level.
			m_data.m_driver = upgradedDriver;
		}
		if( HasComponentData )
		{
			CarComponent component = m_data.m_component;
			string guid = component.Guid;
			int cardsToUpgrade = component.CardsToUpgrade;
			int coinsToUpgrade = component.CoinsToUpgrade;
			UpgradeItem( guid, cardsToUpgrade, coinsToUpgrade );
			CarComponent upgradedComponent = m_cardLibrary.GetComponent( guid, component.Level + 1 );
			// Upgrade loadout if this component is equipped
			CarLoadout carLoadout = m_teamLoadout.Car;
			// isEquipped is checked against the old component before the loadout entry is swapped.
			if( carLoadout.isEquipped(component) )
			{
				carLoadout.SetEquippedItem( upgradedComponent, m_data.m_componentType );
			}
			m_data.m_component = upgradedComponent;
		}

		SaveLoadout();
		// refresh re-runs Select with the same slot, now showing the upgraded card.
		refresh();
	}

	public void UpgradeEquipped()
	{
		if( HasDriverData )
		{
			// Get the driver card
			DriversData driver = null;
			// This upgrades the driver in the selected slot, not the popup's own driver, and the
			// popup data is left unchanged.
			switch(m_selectedIndex)
			{
			case 0:  driver = m_teamLoadout.Driver1; break;
			case 1:  driver = m_teamLoadout.Driver2; break;
			default: break;
			}
			string guid = driver.Guid;
			int cardsToUpgrade = driver.CardsToUpgrade;
			int coinsToUpgrade = driver.CoinsToUpgrade;
			UpgradeItem( guid, cardsToUpgrade, coinsToUpgrade );
			DriversData upgradedDriver = m_cardLibrary.GetDriver( guid, driver.Level + 1 );
			if( m_selectedIndex == 0 )
			{
				m_teamLoadout.Driver1 = upgradedDriver;
			}
			else if( m_selectedIndex == 1 )
			{
				m_teamLoadout.Driver2 = upgradedDriver;
			}
		}
		if( HasComponentData )
		{
			// Get the component card
			CarLoadout carLoadout = m_teamLoadout.Car;
			CarComponentType equippedType = m_data.m_componentType;
			// The item currently equipped for the popup's type is the one upgraded, and its next
			// level is written back under that type.
			CarComponent component = carLoadout.GetEquippedItem( equippedType );
			string guid = component.Guid;
			int cardsToUpgrade = component.CardsToUpgrade;
			int coinsToUpgrade = component.CoinsToUpgrade;
			UpgradeItem( guid, cardsToUpgrade, coinsToUpgrade );
			CarComponent upgradedComponent = m_cardLibrary.GetComponent( guid, component.Level + 1 );
			carLoadout.SetEquippedItem( upgradedComponent, equippedType );
		}

		SaveLoadout();
		refresh();
	}

	private void UpgradeItem( string guid, int cardsToUpgrade, int coinsToUpgrade )
	{
		m_cardInventory.UpgradeItem( guid, cardsToUpgrade, coinsToUpgrade );
	}

	/// <summary>
	/// Save the loadout
	/// </summary>
	private void SaveLoadout()
	{
		// Each loadout change ends here: the save comes first, then LoadoutChanged is routed so
		// listeners redraw.
		m_teamLoadout.Save();

		// Inform of loadout change
		EventRouter.Global.RouteEvent(F1EventCode.LoadoutChanged);
	}
}
