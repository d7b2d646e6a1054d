/*
 * Keeps one UILootCard per unique driver as children of this transform. Refresh rebuilds the cards
 * only when their count differs from the number of unique drivers, and otherwise reuses them. It
 * then fills each card with the owned card count, the level, the driver data at that level and the
 * name. Drivers assigned to the player's loadout also get a "CAR 1" or "CAR 2" label.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDriverList : MonoBehaviour
{
    public UILootCard cardPrefab;
    public Drivers driverLibrary;

    public CardInventory m_cardInventory;

    List<UILootCard> lootCards = new List<UILootCard>();

    public void Refresh()
    {
        var loadout = SeriesList.Instance.GetTeamLoadout(Team.Player);
        var uniqueDrivers = driverLibrary.GetUniqueDrivers();

        // Spawn or destroy cards
        if (lootCards.Count != uniqueDrivers.Length)
        {
            // The old cards go with their GameObjects and the list starts again from empty.
            foreach (var card in lootCards)
            {
                Destroy(card.gameObject);
            }
            lootCards.Clear();

            for (int i = 0; i < uniqueDrivers.Length; ++i)
            {
                UILootCard newCard = Instantiate(cardPrefab, Vector3.zero, Quaternion.identity, transform);
                lootCards.Add(newCard);
                // The card is reset to the parent's origin after parenting, which leaves placement
                // to the layout.
                newCard.transform.localPosition = Vector3.zero;
            }
        }

        // Assign data to cards
        for (int i = 0; i < uniqueDrivers.Length; ++i)
        {
            // The list was built from empty, so index i lines up with uniqueDrivers.
            UILootCard card = lootCards[i];
            var driverTemplate = uniqueDrivers[i];
            // Card count and level come from the inventory by Guid, and that level is then used to
            // fetch the levelled driver data.
            int cards = m_cardInventory.GetCards(driverTemplate.Guid);
            int level = m_cardInventory.GetLevel(driverTemplate.Guid);
            var finalCard = driverLibrary.GetDriver(driverTemplate.Guid, level, 0);
            card.SetDriver(finalCard, cards, level);
            card.SetCardName(driverTemplate.Name);
            // A driver in neither loadout slot gets no vehicle call here, so a reused card keeps
            // any label it already had.
            if (driverTemplate.Guid == loadout.Driver1.Guid)
            {
                card.SetDriverVehicle("CAR 1");
            }
            else if (driverTemplate.Guid == loadout.Driver2.Guid)
            {
                card.SetDriverVehicle("CAR 2");
            }
        }
    }
}
