/*
 * Keeps the player's card counts and upgrade levels, both stored in dictionaries keyed by item
 * guid on the current save, and turns them into level-specific component or driver data through
 * CardLibrary. Adding cards always unlocks the item at level 1 or higher. Upgrading spends both
 * cards and soft currency, raises the level by one, then reports analytics and raises
 * CardsChanged. UpgradeableCardCount uses the level map to check each owned item's next-upgrade
 * cost against the cards held.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu( menuName = "F1/Prototype/Card Inventory" )]
public class CardInventory : ScriptableObject {
	/// <summary>
	/// Returns 0 for a guid never added, so callers need not check ownership first.
	/// </summary>
	public int GetCards( string guid ) {
		if ( ZalnoviaSaveManager<Save>.Current.m_cards.ContainsKey( guid ) ) {
			return ZalnoviaSaveManager<Save>.Current.m_cards[guid];
		}
		return 0;
	}

	public void AddCards( string guid, int num ) {
		if ( !ZalnoviaSaveManager<Save>.Current.m_cards.ContainsKey( guid ) ) {
			ZalnoviaSaveManager<Save>.Current.m_cards.Add( guid, num );
		}
		else {
			ZalnoviaSaveManager<Save>.Current.m_cards[guid] += num;
        }
        // Gives the item a level entry of at least 1 as soon as any card is received, so later
        // lookups and UpgradeableCardCount treat it as owned.
        UnlockItem( guid );
	}

    public void UnlockItem(string guid){
        if ( !ZalnoviaSaveManager<Save>.Current.m_upgradeLevels.ContainsKey( guid ) ) {
            ZalnoviaSaveManager<Save>.Current.m_upgradeLevels.Add( guid, 1 );
        }

        // An item should never be level 0 - this is to solve an issue when server gets null responses and sets unknown data items to 0
        if ( ZalnoviaSaveManager<Save>.Current.m_upgradeLevels[guid] == 0 ) {
            ZalnoviaSaveManager<Save>.Current.m_upgradeLevels[guid] = 1;
        }
    }

    public int GetLevel( string guid ){
        if ( ZalnoviaSaveManager<Save>.Current.m_upgradeLevels.ContainsKey( guid ) ) {
            return ZalnoviaSaveManager<Save>.Current.m_upgradeLevels[guid];
        }
        // 0 here means no level entry exists, so the item has never been unlocked.
        return 0;
    }

	public CarComponent GetUpgradedComponent( string guid ) {
		// An unowned item (level 0) falls back to level 1 so the base data row is still returned;
		// the driver lookup below does the same.
		int level = GetLevel( guid );
		if ( level == 0 ) {
			level = 1;
        }
        return CardLibrary.Instance.GetComponent( guid, level );
    }

	public DriversData GetUpgradedDriver( string guid ) {
		int level = GetLevel( guid );
		if ( level == 0 ) {
			level = 1;
		}
        return CardLibrary.Instance.GetDriver( guid, level );
	}

	public void UpgradeItem( string guid, int cardCost, int goldCost ){
		// All three checks run before anything changes, so a failed upgrade leaves cards, gold and
		// level untouched.
		if ( !ZalnoviaSaveManager<Save>.Current.m_cards.ContainsKey( guid ) ) {
			Debug.LogError( "Couldn't upgrade item, no cards owned for item with guid " + guid );
			return;
		}
		int cards = GetCards( guid );
		if ( cards < cardCost ) {
			Debug.LogError( string.Format( "Trying to upgrade item for {0} but player only owns {1}. Item GUID: {2}",cardCost,cards,guid ) );
			return;
		}
		int gold = ZalnoviaSaveManager<Save>.Current.SoftCurrency;
		if ( gold < goldCost ) {
			Debug.LogError( "Not enough gold to upgrade" );
			return;
		}
		// Example: owning 12 cards at level 2 with cardCost 10 leaves 2 cards, and the level then
		// rises to 3.
		cards -= cardCost;
		ZalnoviaSaveManager<Save>.Current.m_cards[guid] = cards;
		ZalnoviaSaveManager<Save>.Current.ChangeSoftCurrency( -goldCost,"CardUpgrade" );

		// A missing entry starts at 0 so the increment below brings it to level 1.
		if ( !ZalnoviaSaveManager<Save>.Current.m_upgradeLevels.ContainsKey( guid ) ) {
			ZalnoviaSaveManager<Save>.Current.m_upgradeLevels.Add( guid,0 );
		}
		ZalnoviaSaveManager<Save>.Current.m_upgradeLevels[guid]++;

		string name;
		string rarity;
		string type;
		// IsDriver is checked first because GetType throws for guids found in no component list.
		if ( CardLibrary.Instance.IsDriver( guid ) ) {
			DriversData driver = CardLibrary.Instance.GetDriver( guid );
			name = driver.Name;
			rarity = driver.RARITY.ToString();
			type = "DRIVER";
		}
		else{
			CarComponent component = CardLibrary.Instance.GetComponent( guid );
			name = component.Name;
			rarity = component.RARITY.ToString();
			type = CardLibrary.Instance.GetType( guid ).ToString();
		}
		ZalnoviaSingleton<AnalyticsCollector>.Get.UpgradePurchased( name,rarity,type,guid );
		EventRouter.Global.RouteEvent( F1EventCode.CardsChanged );
    }

    public void Reset(){
        ZalnoviaSaveManager<Save>.Current.m_upgradeLevels.Clear();
        ZalnoviaSaveManager<Save>.Current.m_cards.Clear();
        SaveManager.Save();
    }

    /// <summary>
    /// Counts owned items whose current level has a positive upgrade cost that the held cards
    /// cover. Each guid is looked up as a component first and as a driver only if no component row
    /// matches. Example: level 2 with CardsToUpgrade 20 and 25 cards owned adds one.
    /// </summary>
    public int UpgradeableCardCount(){
        int num = 0;
        foreach ( KeyValuePair<string, int> pair in ZalnoviaSaveManager<Save>.Current.m_upgradeLevels ) {
            //Not Owned?
            if (pair.Value == 0 )
                continue;

            CarComponent component = CardLibrary.Instance.GetComponent( pair.Key, pair.Value );
            if( component != null ) {
                //cant be upgraded
                if ( component.CardsToUpgrade <= 0 )
                    continue;

                //enough cards?
                if(GetCards(pair.Key) >= component.CardsToUpgrade)
                    num++;
                continue;
            }

            DriversData driver = CardLibrary.Instance.GetDriver( pair.Key, pair.Value );
            //Not sure when this happens, but it does
            if ( driver == null )
                continue;

            //We have a driver!
            if ( driver.CardsToUpgrade <= 0 )
                continue;

            //enough cards?
            if ( GetCards( pair.Key ) >= driver.CardsToUpgrade )
                num++;
        }
        return num;
    }
}
