/*
 * Builds a button at runtime by instantiating one of four prefabs under this object, chosen by
 * m_buttonType and loaded from Resources on first use, then sets its action, interactivity and
 * label text from the serialized settings. Spawning happens in Awake, in Start, or on the first
 * read of Button, depending on m_spawnType. Outside play mode Spawn returns at once, so edit mode
 * leaves the hierarchy alone. After spawning, text and textCost write to the first and second text
 * components found under the button. SetupPurchase uses those same fields to show a price and
 * enables the button only when the user can afford it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class UIButtonSpawner : MonoBehaviour {

	private const string kNormalButtonPrefabPath = "Buttons/Button - Normal";
	private const string kConfirmButtonPrefabPath = "Buttons/Button - Confirm";
	private const string kPurchaseButtonPrefabPath = "Buttons/Button - Purchase";
	private const string kBackButtonPrefabPath = "Buttons/Button - Back";

	public enum ESpawnType {
		Awake,
		Start,
		Manual
	}

	public enum EButtonType {
		Normal,
		Confirm,
		Purchase,
		Back
	}

	[SerializeField] private bool m_clearChildrenOnSpawn = true;
	[SerializeField] private ESpawnType m_spawnType = ESpawnType.Awake;
	[SerializeField] private EButtonType m_buttonType = EButtonType.Normal;
	[SerializeField] private bool m_interactable = true;
	[Header("Button Configuration")]
	[SerializeField] private LocalisationKeysClass LocalisationKey;
	[SerializeField, Multiline] private string m_text = string.Empty;
	[SerializeField] private ButtonActionTypeClass m_actionType = new ButtonActionTypeClass();
	[SerializeField] private ScreenNamesClass m_targetScreen;
	[SerializeField] private PopupNamesClass m_targetPopup;
	[SerializeField] private Button.ButtonClickedEvent m_customEvents;

	[SerializeField, HideInInspector] private GameObject PrefabNormal;
	[SerializeField, HideInInspector] private GameObject PrefabConfirm;
	[SerializeField, HideInInspector] private GameObject PrefabPurchase;
	[SerializeField, HideInInspector] private GameObject PrefabBack;

	private ZalnoviaButton m_button;
	private ZalnoviaTextPro m_label;
	private ZalnoviaTextPro m_priceLabel;

	private static Texture2D m_textureNormal;
	private static Texture2D m_textureConfirm;
	private static Texture2D m_texturePurchase;
	private static Texture2D m_textureBack;

	/// <summary>
	/// Reading this spawns the button when none exists yet, which is how Manual mode gets its
	/// button; if Spawn fails or runs outside play mode, null is returned.
	/// </summary>
	public ZalnoviaButton	Button	{
		get {
			if(m_button == null) {
				Spawn();
			}
			return m_button;
		}
	}

	public string	text {
		// Before Spawn has found a label the value is dropped, not stored, so it will not appear
		// once the button is spawned.
		set {
			if(m_label) {
				m_label.text = value;
			}
		}
	}

	public string textCost
	{
		set
		{
			if (m_priceLabel)
			{
				m_priceLabel.text = value;
			}
		}
	}

	//===============================================================================
	private void Awake() {
		if(m_spawnType == ESpawnType.Awake) {
			Spawn();
		}
	}

	//===============================================================================
	private void Start() {
		// The null check skips a second spawn when Button was read before Start.
		if(m_spawnType == ESpawnType.Start && m_button == null) {
			Spawn();
		}
	}

	//===============================================================================
	private GameObject GetButtonPrefab() {
		// Each type loads its prefab once and keeps it in the hidden serialized field; a type with
		// no branch, or a missing resource, yields null.
		GameObject prefab = null;
		if(m_buttonType == EButtonType.Normal) {
			if ( PrefabNormal == null ) {
				PrefabNormal = Resources.Load<GameObject>( kNormalButtonPrefabPath );
			}
			prefab = PrefabNormal;
		} else if(m_buttonType == EButtonType.Confirm) {
			if ( PrefabConfirm == null ) {
				PrefabConfirm = Resources.Load<GameObject>( kConfirmButtonPrefabPath );
			}
			prefab = PrefabConfirm;
		} else if ( m_buttonType == EButtonType.Purchase ) {
			if ( PrefabPurchase == null ) {
				PrefabPurchase = Resources.Load<GameObject>( kPurchaseButtonPrefabPath );
			}
			prefab = PrefabPurchase;
		} else if ( m_buttonType == EButtonType.Back ) {
			if ( PrefabBack == null ) {
				PrefabBack = Resources.Load<GameObject>( kBackButtonPrefabPath );
			}
			prefab = PrefabBack;
		}
		return prefab;
	}

	//===============================================================================
	private void Spawn() {
		if(!Application.isPlaying) {
			return;
		}

		GameObject prefab = GetButtonPrefab();
		if(prefab == null) {
			Debug.LogError("No button prefab found for type: " + m_buttonType, gameObject);
			return;
		}

		if(m_clearChildrenOnSpawn) {
			// DestroyImmediate is required here: Destroy only removes objects at the end of the
			// frame, so childCount would never drop and the loop would not end.
			while(transform.childCount > 0) {
				DestroyImmediate(transform.GetChild(0).gameObject);
			}
		}

		GameObject button_obj = GameObject.Instantiate(prefab, transform);
		m_button = button_obj.GetComponent<ZalnoviaButton>();
		// Activated explicitly so a prefab saved inactive still shows.
		button_obj.SetActive(true);
		m_button.SetAction(m_actionType, m_targetScreen, m_targetPopup, m_customEvents);
		m_button.interactable = m_interactable;

		ZalnoviaTextPro[] text_comps = button_obj.GetComponentsInChildren<ZalnoviaTextPro>();
		// The first text component in hierarchy order becomes the label and the second the price
		// label; any further ones are ignored.
		m_label = text_comps.Length > 0 ? text_comps[0] : null;
		m_priceLabel = text_comps.Length > 1 ? text_comps[1] : null;
		// Literal text wins over the localisation key; with neither set, the prefab's own text
		// stays.
		if(!string.IsNullOrEmpty(m_text)) {
			text = m_text;
		} else if(LocalisationKey.Value != LocalisationKeys.None) {
			text = ZalnoviaCore.Localise(LocalisationKey.Value);
		}

		RectTransform rt = button_obj.GetComponent<RectTransform>();
		// Zero offsets put the rect's edges on its anchors and a zero anchoredPosition removes any
		// shift, so the button sits exactly where its prefab anchors place it inside this object.
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = Vector2.zero;
		rt.anchoredPosition = Vector3.zero;
	}

    // ===============================================================================
    public bool SetupPurchase(int user, int price, Sprite currencyIcon)
    {
        // For example, user 500 and price 750 give false: the button is disabled and the price is
        // drawn in red.
        var isAvailable = user >= price;
        // Going through Button spawns the button if needed, so m_button is set for the lookups
        // below.
        Button.interactable = isAvailable;

        if (m_priceLabel)
        {
            m_priceLabel.color = isAvailable ? Color.white : Color.red;
        }

        // N0 formats with no decimals and the current culture's group separators, e.g. 12500 as
        // 12,500 in an English culture.
        textCost = price.ToString("N0");

        // The icon is searched under a child named Cost, or directly under the button when there
        // is none; without a CostIcon the sprite is left unchanged.
        var costTr = m_button.transform.Find("Cost") ?? m_button.transform;
        var costIcon = costTr.Find("CostIcon");
        if (costIcon != null)
        {
            var zalnoviaImage = costIcon.GetComponent<ZalnoviaImage>();
            zalnoviaImage.sprite = currencyIcon;
        }
        return isAvailable;
    }
}
