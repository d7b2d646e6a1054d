/*
 * Defines a popup whose payload carries the driver or car component to describe. It also defines a
 * generic base that spawns loot cards into anchors for a single view and for a
 * selected-versus-equipped comparison view. Each RefreshContent call passes the payload to the
 * base popup and then runs refresh. refresh creates each card on its first call only and reuses it
 * afterwards. Every frame, Update recentres the spawned cards on their anchors, so nothing else
 * can leave them off-centre.
 */
using UnityEngine;

public class UICardInfoPopup : ZalnoviaPopupBase<UICardInfoPopup.Data> {

	public class Data : ZalnoviaPopupData {
		public DriversData m_driver;
		public CarComponent m_component;
		/// <summary>
		/// Defaults to BRAKES until SetComponent sets a type.
		/// </summary>
		public CarComponentType m_componentType = CarComponentType.BRAKES;

		public Data(LocalisationKeys title, LocalisationKeys body ) : base(title, body ) {}

		public void SetDriver( DriversData driver) {
			m_driver = driver;
		}

		public void SetComponent( CarComponent component, CarComponentType componentType ) {
			m_component = component;
			m_componentType = componentType;
		}
	}
}

//==================================================================================================================
//	UICardInfoPopup<T>
//==================================================================================================================
public class UICardInfoPopup<T> : ZalnoviaPopupBase<T> where T : UICardInfoPopup.Data {

	[Header("Comparison Popup")]
	[SerializeField] protected CardInventory	m_cardInventory;
	[SerializeField] protected CardLibrary		m_cardLibrary;
	[SerializeField] protected GameObject		m_cardPrefab;

	[Header("Assigned - Single View")]
	[SerializeField] protected GameObject		m_singleView;
	[SerializeField] protected ZalnoviaText		m_cardName;
	[SerializeField, Multiline] protected string m_nameFormat;
	[SerializeField] protected Transform		m_cardAnchor;
	[SerializeField] protected ZalnoviaText		m_additionalInfo;
	[SerializeField] protected ZalnoviaText		m_upgradeTip;
	[SerializeField] protected UIButtonSpawner	m_upgradeButton;

	[Header("Comparing - Double View")]
	[SerializeField] protected GameObject		m_loadoutTabs;
	[SerializeField] protected ZalnoviaAnimatedUI[] m_loadoutTabAnimators;
	[SerializeField] protected GameObject		m_comparisonView;
	[SerializeField] protected Transform		m_cardAnchorSelected;
	[SerializeField] protected ZalnoviaText		m_upgradeTipSelected;
	[SerializeField] protected UIButtonSpawner	m_upgradeButtonSelected;
	[SerializeField] protected Transform		m_cardAnchorEquipped;
	[SerializeField] protected ZalnoviaText		m_upgradeTipEquipped;
	[SerializeField] protected UIButtonSpawner	m_upgradeButtonEquipped;

	protected UILootCard		m_card;
	protected UILootCard		m_selectedCard;
	protected UILootCard		m_comparisonCard;
	private RectTransform		m_rectTransformCard;
	private RectTransform		m_rectTransformSelectedCard;
	private RectTransform		m_rectTransformComparisonCard;

	protected override void Awake() {
		base.Awake();
		// Replaces whatever array was set in the inspector with the animators currently active
		// under m_loadoutTabs.
		m_loadoutTabAnimators = m_loadoutTabs.GetComponentsInChildren<ZalnoviaAnimatedUI>();
	}

	public override void RefreshContent(object payload) {
		base.RefreshContent(payload);
		refresh();
	}

	/// <summary>
	/// All three cards are spawned even when only one view is used; later calls find them already
	/// set and create nothing.
	/// </summary>
	protected virtual void refresh() {
		SpawnCardInAnchor(ref m_card, ref m_rectTransformCard, m_cardAnchor);
		SpawnCardInAnchor(ref m_selectedCard, ref m_rectTransformSelectedCard, m_cardAnchorSelected);
		SpawnCardInAnchor(ref m_comparisonCard, ref m_rectTransformComparisonCard, m_cardAnchorEquipped);
	}

	private void Update() {
		// Force alignment to the middle of the anchor.
		AlignCardWithAnchor(m_rectTransformCard);
		AlignCardWithAnchor(m_rectTransformSelectedCard);
		AlignCardWithAnchor(m_rectTransformComparisonCard);
	}

	private void SpawnCardInAnchor(ref UILootCard card, ref RectTransform rectTransform, Transform anchor) {
		// The ref parameters store the new card and its RectTransform straight into the caller's
		// fields, so this null check limits spawning to once per slot.
		if(card == null) {
			card = Instantiate(m_cardPrefab, anchor).GetComponent<UILootCard>();
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = Vector3.one;
			card.gameObject.SetActive(true);

			rectTransform = card.GetComponent<RectTransform>();
			AlignCardWithAnchor(rectTransform);
		}
	}

	private void AlignCardWithAnchor(RectTransform rectTransform) {
		// A null rect, for a slot not yet spawned, is skipped; otherwise a centred pivot and
		// anchors with zero anchoredPosition put the card's centre on the anchor's centre.
		if(rectTransform != null) {
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.anchoredPosition = Vector2.zero;
		}
	}
}
