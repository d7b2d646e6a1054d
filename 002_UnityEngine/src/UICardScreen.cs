/*
 * A screen with two tabs, car components and drivers, that shows the player's card lists and the
 * cards equipped in the player's team loadout. Awake creates eight equipped-slot cards once, six
 * for components and two for drivers, and opens the components tab. Each transition in subscribes
 * refresh to LoadoutChanged and then runs it at once. As a result, the lists, equipped cards and
 * driver stat panels match the loadout without waiting for an event.
 */
using System;
using TMPro;
using UnityEngine;

public class UICardScreen : ZalnoviaScreenBase
{
	[System.Serializable]
	public class DriverInfo {
		public ZalnoviaText m_braking;
		public ZalnoviaImage m_brakingSlider;
		public ZalnoviaText m_cornering;
		public ZalnoviaImage m_corneringSlider;
		public ZalnoviaText m_overtaking;
		public ZalnoviaImage m_overtakingSlider;
		public ZalnoviaText m_blocking;
		public ZalnoviaImage m_blockingSlider;
		public ZalnoviaText m_smoothness;
		public ZalnoviaImage m_smoothnessSlider;

		public void Show(DriversData driver) {
			Update(m_braking, m_brakingSlider, driver.Braking);
			Update(m_cornering, m_corneringSlider, driver.Cornering);
			Update(m_overtaking, m_overtakingSlider, driver.Overtaking);
			Update(m_blocking, m_blockingSlider, driver.Blocking);
			Update(m_smoothness, m_smoothnessSlider, driver.Smoothness);
		}

		private void Update(ZalnoviaText text, ZalnoviaImage slider, int value) {
			text.text = value.ToString();
			// Stats are read on a 0 to 100 scale, so 75 becomes a fill of 0.75.
			slider.fillAmount = value / 100f;
		}
	}
	
	[SerializeField] [Header("Data")]
	[Header("Cards Screen")]
	private CardInventory    m_cardInventory;
	[SerializeField] private Drivers             m_driversLibrary;
	[SerializeField] private CarComponentList[]  m_itemsLibrary;
	[SerializeField] private GameObject          m_cardPrefab;

	[SerializeField] [Header("Components")]
	private ZalnoviaAnimatedUI  m_tabAnimatorComponents;
	[SerializeField] private GameObject    m_carScrollView;
	[SerializeField] private UICardList[]  m_cardLists;
	[SerializeField] private Transform     m_anchorRearWing;
	[SerializeField] private Transform     m_anchorGearbox;
	[SerializeField] private Transform     m_anchorBrakes;
	[SerializeField] private Transform     m_anchorEngine;
	[SerializeField] private Transform     m_anchorSuspension;
	[SerializeField] private Transform     m_anchorFrontwing;
	
	[SerializeField] [Header("Drivers")]
	private ZalnoviaAnimatedUI  m_tabAnimatorDrivers;
	[SerializeField] private GameObject    m_driverScrollView;
	[SerializeField] private Transform     m_anchorDriver1;
	[SerializeField] private Transform     m_anchorDriver2;
	[SerializeField] private UIDriverList  m_driverList;

	public DriverInfo m_driverInfo1;
	public DriverInfo m_driverInfo2;

	private UILootCard m_equippedBrakes;
	private UILootCard m_equippedGearbox;
	private UILootCard m_equippedRearWing;
	private UILootCard m_equippedFrontWing;
	private UILootCard m_equippedSuspension;
	private UILootCard m_equippedEngine;
	private UILootCard m_equippedDriver1;
	private UILootCard m_equippedDriver2;

	protected override void Awake() {
		base.Awake();
		
		m_equippedBrakes = UILootCard.CreateCard(m_cardPrefab, m_anchorBrakes);
		m_equippedGearbox = UILootCard.CreateCard(m_cardPrefab, m_anchorGearbox);
		m_equippedRearWing = UILootCard.CreateCard(m_cardPrefab, m_anchorRearWing);
		m_equippedFrontWing = UILootCard.CreateCard(m_cardPrefab, m_anchorFrontwing);
		m_equippedSuspension = UILootCard.CreateCard(m_cardPrefab, m_anchorSuspension);
		m_equippedEngine = UILootCard.CreateCard(m_cardPrefab, m_anchorEngine);
		m_equippedDriver1 = UILootCard.CreateCard(m_cardPrefab, m_anchorDriver1);
		m_equippedDriver2 = UILootCard.CreateCard(m_cardPrefab, m_anchorDriver2);

		ShowVehicles();
	}

	public override void OnWillTransitionIn() {
		base.OnWillTransitionIn();
		
		// Each call adds one more subscription to m_eventSubscriptions.
		m_eventSubscriptions.Add(EventRouter.Global.Subscribe(refresh, F1EventCode.LoadoutChanged ));
		refresh(null);
	}

	/// <summary>
	/// The payload is ignored, so the method serves both as the event handler and as a direct call
	/// with null.
	/// </summary>
	public void refresh(object payload) {
		TeamLoadout loadout = SeriesList.Instance.GetTeamLoadout( Team.Player );

		// Refresh the components lists
		foreach(UICardList cardList in m_cardLists) {
			// Lists are refreshed before the equipped slots; each list reads the inventory and the
			// loadout itself.
			cardList.Refresh();
		}

		// Refresh the drivers lists
		m_driverList.Refresh();

		// Refresh which items we have equipped
		displayEquipped(m_equippedBrakes, loadout.Car.m_brakes, CarComponentType.BRAKES);
		displayEquipped(m_equippedGearbox, loadout.Car.m_gearbox, CarComponentType.GEARBOX);
		displayEquipped(m_equippedRearWing, loadout.Car.m_rearWing, CarComponentType.REARWING);
		displayEquipped(m_equippedFrontWing, loadout.Car.m_frontWing, CarComponentType.FRONTWING);
		displayEquipped(m_equippedSuspension, loadout.Car.m_suspension, CarComponentType.SUSPENSION);
		displayEquipped(m_equippedEngine, loadout.Car.m_engine, CarComponentType.ENGINE);

		// Refresh whichever drivers we have equipped
		refreshDriver(m_equippedDriver1, loadout.Driver1);
		refreshDriver(m_equippedDriver2, loadout.Driver2);
		m_driverInfo1.Show(loadout.Driver1);
		m_driverInfo2.Show(loadout.Driver2);

	}

	/// <summary>
	/// ShowDrivers and ShowVehicles mirror each other: one tab animator is set On with its scroll
	/// view active, and the other is off.
	/// </summary>
	public void ShowDrivers() {
		m_tabAnimatorDrivers.SetBool("On", true);
		m_tabAnimatorComponents.SetBool("On", false);
		m_driverScrollView.SetActive(true);
		m_carScrollView.SetActive(false);
	}

	public void ShowVehicles() {
		m_tabAnimatorDrivers.SetBool("On", false);
		m_tabAnimatorComponents.SetBool("On", true);
		m_driverScrollView.SetActive(false);
		m_carScrollView.SetActive(true);
	}

	private void refreshDriver(UILootCard lootCard, DriversData driver) {
		var qty = m_cardInventory.GetCards(driver.Guid);
		var cardLevelledIndex = m_cardInventory.GetLevel(driver.Guid);
		// The inventory level picks the levelled driver from the library, and the card shows that
		// driver's name rather than the loadout's base one.
		var levelledDriver = m_driversLibrary.GetDriver(driver.Guid, cardLevelledIndex);
		lootCard.SetDriver(levelledDriver, qty, cardLevelledIndex);
		lootCard.SetCardName (levelledDriver.Name);
	}
	
	private void displayEquipped(UILootCard uiCard, CarComponent component, CarComponentType type)
	{
		// An empty slot, null or with an empty Guid, leaves the card showing whatever it showed
		// before.
		if (component != null && !string.IsNullOrEmpty(component.Guid))
		{
			var qty = m_cardInventory.GetCards(component.Guid);
			var cardLevelledIndex = m_cardInventory.GetLevel(component.Guid);
			var levelledComponent = getLevelledComponent(component, cardLevelledIndex);
			
			// When no levelled version is found, the loadout's own component is shown.
			if (levelledComponent == null) {
				levelledComponent = component;
			}

			uiCard.SetItem(levelledComponent, type, qty, cardLevelledIndex);
			// Equipped component cards show no name.
			uiCard.SetCardName (string.Empty);
		}
	}

	private CarComponent getLevelledComponent(CarComponent component, int level) {
		CarComponent levelledComponent = null;

		// Libraries are searched in order and the search stops at the first that reports a
		// levelled match; if none does, the result is whatever the last library returned, and with
		// no libraries it is null.
		foreach (CarComponentList library in m_itemsLibrary) {
			bool foundLevelled = false;
			levelledComponent = library.GetComponent(component.Guid, level, out foundLevelled); //Ensure the levels are valid..
			if(foundLevelled) {
				break;
			}
		}

		return levelledComponent;
	}
}
