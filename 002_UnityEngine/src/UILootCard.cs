/*
 * Presents one collectible card that holds either a car component or a driver. SetItem and
 * SetDriver clear the other kind, call ResetVisuals to return to a blank locked state, then fill
 * the sprite, upgrade progress, frame art for the rarity and the name. TapInventoryItem uses the
 * stored component or driver to open the card stats popup, and CreateCard instantiates a card
 * prefab under a parent at a zeroed position.
 */
using System;
using RestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class UILootCard : MonoBehaviour
{
  [SerializeField] private ZalnoviaText m_name;
  [SerializeField] private ZalnoviaImage m_sprite;
  [SerializeField] private ZalnoviaImage m_cardFrame;
  [SerializeField] private GameObject m_topBar;
  [SerializeField] private GameObject m_lockedOverlay;

  [SerializeField] [Header("Equipped Indicators")] private GameObject m_equippedIndicator;

  [SerializeField] private GameObject m_vehicleObject;
  [SerializeField] private ZalnoviaText m_vehicleText;

  [SerializeField] [Header("Level and Progress")] private ZalnoviaText m_levelLabel;
  [SerializeField] private ZalnoviaText m_progressLabel;
  [SerializeField] private ZalnoviaImage m_progressSlider;
  [SerializeField] private ZalnoviaImage m_upgradeIcon;
  [SerializeField] private GameObject m_levelCircle;

  /// <summary>
  /// Only meaningful while m_component is set; passed to the sprite lookup and to the stats popup.
  /// </summary>
  private CarComponentType m_componentType;
  private CarComponent m_component;
  private DriversData m_driver;

  /// <summary>
  /// Only switches the indicator on; passing false leaves it as it was, and ResetVisuals is what
  /// hides it.
  /// </summary>
  public void SetEquipped(bool isEquipped)
  {
    if (isEquipped) m_equippedIndicator.SetActive(true);
  }

  public void SetItem(CarComponent item, CarComponentType type, int cardsOwned, int level)
  {
    //This is an item
    m_driver = null;

    // m_driver is cleared first because SetComponentSprite and SetRarityTint check the driver
    // before the component.
    m_component = item;
    m_componentType = type;
    ResetVisuals();

    if (m_component != null)
    {
      SetComponentSprite(m_componentType);
      ShowProgress(m_component.CardsToUpgrade, cardsOwned, level);
      SetRarityTint(m_component.RARITY);
      SetCardName(m_component.Name);
    }
  }

  public void SetDriver(DriversData driver, int cardsOwned, int level)
  {
    //this is a driver
    m_component = null;

    m_driver = driver;
    ResetVisuals();

    if (m_driver != null)
    {
      SetComponentSprite();
      ShowProgress(m_driver.CardsToUpgrade, cardsOwned, level);
      SetRarityTint(m_driver.RARITY);
      SetCardName(m_driver.Name);
    }
  }

  /// <summary>
  /// Call after SetDriver, since ResetVisuals hides the vehicle block and the equipped indicator
  /// again.
  /// </summary>
  public void SetDriverVehicle(string vehicleName)
  {
    if (m_vehicleObject != null) m_vehicleObject.SetActive(true);
    if (m_vehicleText != null) m_vehicleText.text = vehicleName;
    if (m_equippedIndicator != null) m_equippedIndicator.SetActive(true);
  }

  void ResetVisuals()
  {
    m_sprite.sprite = null;
    m_lockedOverlay.SetActive(true);
    m_levelCircle.SetActive(false);
    m_progressLabel.gameObject.SetActive(false);
    m_progressSlider.gameObject.SetActive(false);

    if (m_vehicleObject != null) m_vehicleObject.SetActive(false);
    if (m_equippedIndicator != null) m_equippedIndicator.SetActive(false);
  }

  public void DisplayAsPrize()
  {
    m_progressLabel.gameObject.SetActive(false);
    m_progressSlider.gameObject.SetActive(false);
  }

  /// <summary>
  /// cardsToUpgrade of 0 marks a max-grade or starter card; level 0 means not owned, which keeps
  /// the locked overlay on.
  /// </summary>
  void ShowProgress(int cardsToUpgrade, int cardsOwned, int level)
  {
    var isMaxgrade = cardsToUpgrade == 0;
    var isUnlocked = level > 0;

    m_lockedOverlay.SetActive(!isUnlocked);
    // The level circle and slider appear only for owned cards that can still be upgraded.
    m_levelCircle.SetActive(isUnlocked && cardsToUpgrade > 0);
    m_progressSlider.gameObject.SetActive(isUnlocked && cardsToUpgrade > 0);
    m_progressLabel.gameObject.SetActive(true);

    m_levelLabel.text = level.ToString();

    if (isMaxgrade)
      m_progressLabel.text = ZalnoviaText.Localise(LocalisationKeys.POPUP_CARD_MAX);
    else
      m_progressLabel.text = $"{cardsOwned}/{cardsToUpgrade}";

    // With 12 owned and 10 needed the label reads "12/10" and the upgrade icon shows.
    if (m_upgradeIcon != null) m_upgradeIcon.gameObject.SetActive(!isMaxgrade && cardsOwned >= cardsToUpgrade);
    // With cardsToUpgrade 0, float division gives infinity, or NaN with none owned, instead of an
    // exception; the slider is hidden in that case.
    m_progressSlider.fillAmount = (float) cardsOwned / (float) cardsToUpgrade;
  }

  /// <summary>
  /// Drivers load their sprite from Resources by Icon path; components need componentType, which
  /// SetItem always passes.
  /// </summary>
  void SetComponentSprite(CarComponentType? componentType = null)
  {
    if (m_driver != null)
    {
      m_sprite.sprite = Resources.Load<Sprite>(m_driver.Icon);
    }
    else
    {
      m_sprite.sprite = Palette.Instance.ComponentImage(componentType.Value);
    }
  }

  void SetRarityTint(Rarity rarity)
  {
    // Falls back to an image on the card's own object when none is assigned, and keeps it in the
    // field for later calls.
    if (m_cardFrame == null)
      m_cardFrame = GetComponent<ZalnoviaImage>();

    if (m_cardFrame == null)
    {
      Debug.LogWarning($"Card doesn't have a main image either assigned or on its root");
      return;
    }

    //special colors for non-lootboxed, base components
    var isStarterItem = (m_component != null && m_component.CardsToUpgrade == 0) ||
                        (m_driver != null && m_driver.CardsToUpgrade == 0);

    if (isStarterItem)
    {
      m_cardFrame.sprite = Palette.Instance.StarterCardImage;
    }
    else
    {
      switch (rarity)
      {
        case Rarity.Common:
          m_cardFrame.sprite = Palette.Instance.CommonCardImage;
          break;
        case Rarity.Rare:
          m_cardFrame.sprite = Palette.Instance.RareCardImage;
          break;
        case Rarity.Epic:
          m_cardFrame.sprite = Palette.Instance.EpicCardImage;
          break;
        default:
          // Any rarity other than Common, Rare or Epic throws here.
          throw new ArgumentOutOfRangeException();
      }
    }
  }

  public void SetCardName(string text)
  {
    m_name.text = text;
    // The top bar is hidden when the name is null or empty.
    m_topBar.SetActive(!string.IsNullOrEmpty(text));
  }

  public void TapEquippedItem(int index)
  {
  }

  public void TapInventoryItem()
  {
    // A card whose locked overlay is active does not open the popup.
    if (m_lockedOverlay.activeInHierarchy)
    {
      return;
    }

    if (m_component != null && m_driver != null)
    {
      Debug.LogError($"[UILootCard] - Card has had a driver AND a component set, it should only have one");
      return;
    }

    UICardInfoPopup.Data data = null;

    if (m_component != null)
    {
      data = new UICardStatsPopup.Data(LocalisationKeys.None, LocalisationKeys.None);
      data.SetComponent(m_component, m_componentType);
    }

    if (m_driver != null)
    {
      data = new UICardStatsPopup.Data(LocalisationKeys.None, LocalisationKeys.None);
      data.SetDriver(m_driver);
    }

    ZalnoviaScreenManager.OpenPopup(PopupNames.CardStatsPopup, data);
  }

  /// <summary>
  /// Zeroes the anchored position and the local z so the new card sits at its parent's origin, flat
  /// in the parent's plane.
  /// </summary>
  public static UILootCard CreateCard(GameObject prefab, Transform parent)
  {
    var card = UnityEngine.Object.Instantiate(prefab, parent).GetComponent<UILootCard>();
    card.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    var pos = card.transform.localPosition;
    pos.z = 0;
    card.transform.localPosition = pos;
    return card;
  }
}
