/*
 * Fills this object with one loot card per unique item in itemLibrary, showing each card's
 * levelled component, owned quantity, level, equipped state and name.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICardList : MonoBehaviour
{
	public UILootCard         cardPrefab;
	public CarComponentList   itemLibrary;
	public CarComponentType   m_componentType;
	public CardInventory      m_cardInventory;

	private List<UILootCard> lootCards = new List<UILootCard>();
	
	public void Refresh()
	{
		var uniqueItems = itemLibrary.GetUniqueItems();
		// Cards are rebuilt only when the count changes; otherwise the existing cards are reused
		// and card i is refilled with item i, so order follows GetUniqueItems.
		if (lootCards.Count != uniqueItems.Length) {
			// The old cards go with their GameObjects and the list starts again from empty.
			foreach(var lootCard in lootCards) {
				Destroy (lootCard.gameObject);
			}
			lootCards.Clear();

			for (var i = 0; i < uniqueItems.Length; i++)
			{
				var uiCard = Instantiate(cardPrefab, Vector3.zero, Quaternion.identity, transform);
				uiCard.transform.localPosition = Vector3.zero;
				lootCards.Add(uiCard);
			}
		}
		for (var i = 0; i < uniqueItems.Length; i++)
		{
			var uiCard = lootCards[i];
			var item = uniqueItems[i];
			var qty = m_cardInventory.GetCards(item.Guid);
			var cardLevelledIndex = m_cardInventory.GetLevel(item.Guid);
			// The inventory level picks which levelled version of the item is shown, not the base
			// entry.
			var componentLevelled = itemLibrary.GetComponent(item.Guid, cardLevelledIndex);
			var isEquipped = SeriesList.Instance.GetTeamLoadout(Team.Player).Car.isEquipped(item);
			
			uiCard.SetItem(componentLevelled, m_componentType, qty, cardLevelledIndex);
			uiCard.SetEquipped(isEquipped);
			uiCard.SetCardName(item.Name);
		}
	}
}
