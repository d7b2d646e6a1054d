/*
 * Shows one car component card with its upgrade state and its effect on the player's car stats,
 * and lets the player equip or upgrade it. OnDataReceived stores the component and type, and
 * RefreshContent then calls refresh. refresh spawns the card once, sets the upgrade tip and
 * button, and previews eight stats. Confirm equips the component and saves. UpgradeItem upgrades
 * through the card inventory, saves, routes LoadoutChanged and a RefreshContent event carrying the
 * next-level component, then confirms.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for showing the stats of a car engineering component and allowing the player to upgrade the card
/// </summary>
public class UIComponentPopup : ZalnoviaPopupBase<UIComponentPopup.Data>
{
	public class Data : ZalnoviaPopupData
	{
		public CarComponent m_component;
		public CarComponentType m_componentType;

		public Data(LocalisationKeys title, LocalisationKeys body, CarComponent component, CarComponentType componentType)
			:base(title, body)
		{
			m_component = component;
			m_componentType = componentType;
		}
	}

	// Inspector
	// ===========================================================================================
	[SerializeField] private ZalnoviaText m_headerLabel;
	[SerializeField] private UICardStat[] m_cardStats;
	[SerializeField] private ZalnoviaText m_upgradeTip;
	
	[SerializeField] private Color m_positiveDeltaColor;
	[SerializeField] private Color m_negativeDeltaColor;
	
	[SerializeField] private Transform m_cardAnchor;
	[SerializeField] private GameObject m_cardPrefab;
	[SerializeField] private CardInventory m_cardInventory;
	[SerializeField] private CardLibrary m_cardLibrary;
	[SerializeField] private UIButtonSpawner m_equipButton;
	[SerializeField] private UIButtonSpawner m_upgradeButton;

	// Member variables
	// ===========================================================================================
	private UILootCard m_card;
	private CarComponent m_component;
	private CarComponentType m_componentType;

	// Const
	private const int k_maxAttributeValue = 300;
	/// <summary>
	/// The same six unit factors are passed to every car stat total in refresh.
	/// </summary>
	private static float[] scales = new float[]{1f, 1f, 1f, 1f, 1f, 1f};

	public override void RefreshContent(object payload)
    {
		base.RefreshContent(payload);
		refresh();
	}

	/// <summary>
	/// Setup the popup with the component data
	/// </summary>
	protected override void OnDataReceived(UIComponentPopup.Data data)
	{
		base.OnDataReceived(data);

		m_component = data.m_component;
		m_componentType = data.m_componentType;
	}

	/// <summary>
	/// Refresh the card and stat stats
	/// </summary>
	private void refresh()
	{
		// Refresh team stats
		TeamLoadout loadout = SeriesList.Instance.GetTeamLoadout( Team.Player );
		CarLoadout carLoadout = loadout.Car;

		// Title
		m_headerLabel.text = m_component.Name + " (Level " + m_component.Level + ")";
		// Setup card
		int cards = m_cardInventory.GetCards( m_component.Guid );
		int level = m_cardInventory.GetLevel( m_component.Guid );
		// An upgrade needs a positive card cost and at least that many cards.
		bool canUpgrade = m_component.CardsToUpgrade > 0 && cards >= m_component.CardsToUpgrade;
		// The card is created once and reused; later refreshes only update its contents.
		if( m_card == null )
		{
			m_card = Instantiate(m_cardPrefab, m_cardAnchor).GetComponent<UILootCard>() as UILootCard;
			m_card.transform.localPosition = Vector3.zero;
			m_card.transform.localScale = Vector3.one;
			m_card.gameObject.SetActive(true);
		}
		m_card.SetItem(m_component, m_componentType, cards, level);
		m_card.SetCardName(string.Empty);

		// Setup upgrade button
		if( canUpgrade )
		{
			m_upgradeTip.text = "Ready to upgrade!";
			int softCurrency = ZalnoviaSaveManager<Save>.Current.SoftCurrency;
			m_upgradeButton.SetupPurchase( softCurrency, m_component.CoinsToUpgrade, Palette.Instance.SoftCurrencyImage );
		}
		else if( m_component.CardsToUpgrade == 0 )
		{
			m_upgradeTip.text = "Can't be upgraded further";
		}
		else
		{
			// Example: 2 cards held against a cost of 5 shows "Collect 3 more to upgrade".
			m_upgradeTip.text = string.Format("Collect {0} more to upgrade", m_component.CardsToUpgrade - cards);
		}
		m_upgradeButton.gameObject.SetActive( canUpgrade );

		// Bug fix: The horizontal layout group needs to recomputer width after the button is
		// activated. If the button is disabled then this function will never be called and the button will not be centered.
		HorizontalLayoutGroup layout = m_equipButton.GetComponentInParent<HorizontalLayoutGroup>();
		layout.childControlWidth = false;
		layout.childControlWidth = true;

		// Set equip button status
		CarComponent equippedComponent = carLoadout.GetEquippedItem( m_componentType );
		// Equip is disabled when a card with this Guid is already equipped for the type, whatever
		// its level.
		m_equipButton.Button.interactable = equippedComponent.Guid != m_component.Guid;

		// Set stats preview
		int[] deltas = CarComponentExtensions.CompareAttributes( equippedComponent, m_component );
		// With the same card at the same level equipped, each row shows the total plus delta and
		// the component's own value. Otherwise each row shows the current total and the delta from
		// equipping.
		if( m_component.Guid == equippedComponent.Guid &&
			m_component.Level == equippedComponent.Level ) // Component is unchanged
		{
			m_cardStats[0].ShowEquipped( k_maxAttributeValue, (int)carLoadout.TopSpeed(scales) + deltas[0], m_component.Topspeed );
			m_cardStats[1].ShowEquipped( k_maxAttributeValue, (int)carLoadout.Acceleration(scales) + deltas[1], m_component.Acceleration );
			m_cardStats[2].ShowEquipped( k_maxAttributeValue, (int)carLoadout.Deceleration(scales) + deltas[2], m_component.Deceleration );
			m_cardStats[3].ShowEquipped( k_maxAttributeValue, (int)carLoadout.LowSpeedCorners(scales) + deltas[3], m_component.Lowspeedcorners );
			m_cardStats[4].ShowEquipped( k_maxAttributeValue, (int)carLoadout.MedSpeedCorners(scales) + deltas[4], m_component.Medspeedcorners );
			m_cardStats[5].ShowEquipped( k_maxAttributeValue, (int)carLoadout.HighSpeedCorners(scales) + deltas[5], m_component.Highspeedcorners );
			m_cardStats[6].ShowEquipped( k_maxAttributeValue, (int)carLoadout.FuelEfficiency(scales) + deltas[6], m_component.Fuelefficiency );
			m_cardStats[7].ShowEquipped( 600, (int)carLoadout.TotalReliability() + deltas[7], m_component.Reliability );
		}
		else
		{
			m_cardStats[0].ShowEffectOnTotal( k_maxAttributeValue, (int)carLoadout.TopSpeed(scales), deltas[0] );
			m_cardStats[1].ShowEffectOnTotal( k_maxAttributeValue, (int)carLoadout.Acceleration(scales), deltas[1] );
			m_cardStats[2].ShowEffectOnTotal( k_maxAttributeValue, (int)carLoadout.Deceleration(scales), deltas[2] );
			m_cardStats[3].ShowEffectOnTotal( k_maxAttributeValue, (int)carLoadout.LowSpeedCorners(scales), deltas[3] );
			m_cardStats[4].ShowEffectOnTotal( k_maxAttributeValue, (int)carLoadout.MedSpeedCorners(scales), deltas[4] );
			m_cardStats[5].ShowEffectOnTotal( k_maxAttributeValue, (int)carLoadout.HighSpeedCorners(scales), deltas[5] );
			m_cardStats[6].ShowEffectOnTotal( k_maxAttributeValue, (int)carLoadout.FuelEfficiency(scales), deltas[6] );
			m_cardStats[7].ShowEffectOnTotal( 600,	(int)carLoadout.TotalReliability(), deltas[7] );
		}
	}

	public override void Confirm(GameObject source = null)
	{
		TeamLoadout loadout = SeriesList.Instance.GetTeamLoadout( Team.Player );
		// This equips even if the item is already equipped, and saves before the base confirm
		// runs.
		loadout.Car.SetEquippedItem( m_component, m_componentType );

		loadout.Save();
		base.Confirm(source);
	}

	public void UpgradeItem()
	{
		TeamLoadout loadout = SeriesList.Instance.GetTeamLoadout( Team.Player );
		// Costs come from the current level's data.
		m_cardInventory.UpgradeItem( m_component.Guid, m_component.CardsToUpgrade, m_component.CoinsToUpgrade );
		loadout.Save();

		EventRouter.Global.RouteEvent(F1EventCode.LoadoutChanged);

		CarComponent UpgradedComponent = m_cardLibrary.GetComponent( m_component.Guid, m_component.Level + 1 );
		// The next-level component and its type are routed together as a two-element object array.
		EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.RefreshContent, new object[] {
			UpgradedComponent, m_componentType
		});

		// Confirm equips m_component and saves the loadout again before the base confirm.
		Confirm();
	}

	/// <summary>
	/// Add one card to this component
	/// </summary>
	public void DebugAddCard()
	{
		// At level 0 the item is unlocked instead of being given a card.
		if( m_cardInventory.GetLevel( m_component.Guid ) == 0 )
		{
			m_cardInventory.UnlockItem( m_component.Guid );
		}
		else
		{
			m_cardInventory.AddCards( m_component.Guid, 1 );
		}
		refresh();

		EventRouter.Global.RouteEvent(F1EventCode.LoadoutChanged);
	}
}
