/*
 * Holds the static card data: six lists of car components and one list of drivers, each row
 * identified by a guid and a level. The data is reached through a static Instance that is set when
 * the asset is enabled. Lookups pick a row by guid and level, classify a guid as a driver or a
 * component type, and draw random level-1 prizes from per-rarity arrays that
 * CacheUsefulCollections must fill first. CarLoadout holds one equipped component per slot,
 * combines their stats with a six-entry scale array and raises LoadoutChanged whenever a slot is
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu( menuName = "F1/Prototype/Cards Library" )]
public class CardLibrary : ScriptableObject {
	public CarComponentList m_frontWingLibrary;
	public CarComponentList m_rearWingLibrary;
	public CarComponentList m_suspensionLibrary;
	public CarComponentList m_brakeLibrary;
	public CarComponentList m_engineLibrary;
	public CarComponentList m_gearboxLibrary;

	public Drivers m_driverLibrary;

    //These are generated once on load
    private CarComponent[] CommonPrizeComponents;
    private CarComponent[] RarePrizeComponents;
    private CarComponent[] EpicPrizeComponents;

    private DriversData[] CommonPrizeDrivers;
    private DriversData[] RarePrizeDrivers;
    private DriversData[] EpicPrizeDrivers;

	private static CardLibrary m_instance;
	public static CardLibrary Instance {
		get { return m_instance; }
	}

	/// <summary>
	/// Instance points at whichever CardLibrary asset was enabled last and stays null until one is
	/// loaded.
	/// </summary>
	private void OnEnable() {
		m_instance = this;
	}

	public string[] GetDefaults() {
		// Returns the guid of the first row of each component list in slot order, followed by two
		// fixed guid strings.
		return new string[] { m_frontWingLibrary.dataArray[0].Guid, m_rearWingLibrary.dataArray[0].Guid, m_suspensionLibrary.dataArray[0].Guid, m_brakeLibrary.dataArray[0].Guid, m_engineLibrary.dataArray[0].Guid, m_gearboxLibrary.dataArray[0].Guid, "C601AA0B3-94926-2CDCA-67647-60E67-E1EE6EC604A69", "2D1EA1A6E-9FDA4-59D6A-EABA2-0481D-DB4DCBA6553D6" };
	}

    /// <summary>
    /// Uses the same slot order as CarLoadout's scale indices: front wing, rear wing, suspension,
    /// brakes, engine, gearbox.
    /// </summary>
    private CarComponentList[] AllLists(){
        return new CarComponentList[] {
            m_frontWingLibrary, m_rearWingLibrary, 
            m_suspensionLibrary, m_brakeLibrary, 
            m_engineLibrary, m_gearboxLibrary
        };

    }

    //Level ends up being defined by probability otherwise
	public CarComponent GetComponent( string guid, int level = 1 ) {
        // Searches every component list and returns null when no row has this guid and level.
        // SingleOrDefault throws if more than one row matches, so each guid-level pair must be
        // unique across all six lists.
        return AllLists().SelectMany( x => x.dataArray )
            .SingleOrDefault(  x => x.Guid == guid && x.Level == level );
    }
    
    //Level ends up being defined by probability otherwise
    public DriversData GetDriver( string guid, int level = 1 ) {
        // Same rule for drivers: null when nothing matches, an exception when a guid-level pair is
        // duplicated.
        return m_driverLibrary.dataArray.SingleOrDefault( x => x.Guid == guid && x.Level == level );
    }

    private IEnumerable<CarComponent> allItems(){
        return AllLists().SelectMany( x => x.dataArray );
    }

    private CarComponent[] GetCrateDroppableItemsWithRarity(Rarity rarity){
        //Oh god, i feel so dirty. but that's linq for you.
        //The vague performance hit of searching rather than storing isn't a problem for the number of queries we do
        return allItems().Where( x => x.RARITY == rarity && x.Level == 1 && x.CardsToUpgrade > 0 ).ToArray();
    }
    private DriversData[] GetCrateDroppableDriversWithRarity( Rarity rarity ) {
        // Drivers are filtered by rarity and level 1 only, with no upgrade-cost condition.
        return m_driverLibrary.dataArray.Where( x => x.RARITY == rarity && x.Level == 1 ).ToArray();
    }

    /// <summary>
    /// Must run before any GetRandomPrize call, because those methods read the arrays filled here.
    /// </summary>
    public void CacheUsefulCollections(){
        CommonPrizeComponents = GetCrateDroppableItemsWithRarity( Rarity.Common );
        CommonPrizeDrivers = GetCrateDroppableDriversWithRarity( Rarity.Common );

        RarePrizeComponents = GetCrateDroppableItemsWithRarity( Rarity.Rare );
        RarePrizeDrivers = GetCrateDroppableDriversWithRarity( Rarity.Rare );

        EpicPrizeComponents = GetCrateDroppableItemsWithRarity( Rarity.Epic );
        EpicPrizeDrivers = GetCrateDroppableDriversWithRarity( Rarity.Epic );
    }
    public CarComponent GetRandomPrizeComponent(Rarity rarity ){
        switch ( rarity ) {
            case Rarity.Common:
                // Random.Range with ints excludes its upper bound, so indices span 0 to Length-1.
                // If the array for this rarity is empty, index 0 fails.
                return CommonPrizeComponents[UnityEngine.Random.Range( 0, CommonPrizeComponents.Length )];
            case Rarity.Rare:
                return RarePrizeComponents[UnityEngine.Random.Range( 0, RarePrizeComponents.Length )];
            case Rarity.Epic:
                return EpicPrizeComponents[UnityEngine.Random.Range( 0, EpicPrizeComponents.Length )];
            default:
                // Any rarity other than Common, Rare or Epic throws.
                throw new ArgumentOutOfRangeException( "rarity", rarity, null );
        }
    }

    public DriversData GetRandomPrizeDriver( Rarity rarity ) {
        switch ( rarity ) {
            case Rarity.Common:
                return CommonPrizeDrivers[UnityEngine.Random.Range( 0, CommonPrizeDrivers.Length )];
            case Rarity.Rare:
                return RarePrizeDrivers[UnityEngine.Random.Range( 0, RarePrizeDrivers.Length )];
            case Rarity.Epic:
                return EpicPrizeDrivers[UnityEngine.Random.Range( 0, EpicPrizeDrivers.Length )];
            default:
                throw new ArgumentOutOfRangeException( "rarity", rarity, null );
        }
    }

	/// <summary>
	/// Matches on guid alone, so a row of this driver at any level counts.
	/// </summary>
	public bool IsDriver( string guid ) {
		foreach ( DriversData driver in m_driverLibrary.dataArray ) {
			if ( driver.Guid == guid ) return true;
		}
		return false;
	}

	/// <summary>
	/// Checks the lists in a fixed order and returns the first match. A guid found in no component
	/// list throws, which is why callers test IsDriver before calling this.
	/// </summary>
	public CarComponentType GetType( string guid ) {
		foreach ( CarComponent component in m_frontWingLibrary.dataArray ) {
			if ( component.Guid == guid ) return CarComponentType.FRONTWING;
		}
		foreach ( CarComponent component in m_rearWingLibrary.dataArray ) {
			if ( component.Guid == guid ) return CarComponentType.REARWING;
		}
		foreach ( CarComponent component in m_brakeLibrary.dataArray ) {
			if ( component.Guid == guid ) return CarComponentType.BRAKES;
		}
		foreach ( CarComponent component in m_engineLibrary.dataArray ) {
			if ( component.Guid == guid ) return CarComponentType.ENGINE;
		}
		foreach ( CarComponent component in m_suspensionLibrary.dataArray ) {
			if ( component.Guid == guid ) return CarComponentType.SUSPENSION;
		}
		foreach ( CarComponent component in m_gearboxLibrary.dataArray ) {
			if ( component.Guid == guid ) return CarComponentType.GEARBOX;
		}
		throw new UnityException( "Component not found, perhaps it's a driver: " + guid );
	}
}

[Serializable]
public class CarLoadout {
	public CarComponent m_frontWing;
	public CarComponent m_rearWing;
	public CarComponent m_suspension;
	public CarComponent m_brakes;
	public CarComponent m_engine;
	public CarComponent m_gearbox;

	/// <summary>
	/// Each stat method is a weighted sum over the six slots, with scales indexed 0 front wing, 1
	/// rear wing, 2 suspension, 3 brakes, 4 engine, 5 gearbox. scales needs at least six entries
	/// and every slot must be set. Example: an engine Topspeed of 10 with scales[4] at 1.5 adds 15.
	/// </summary>
	public float TopSpeed( float[] scales ) {
		return m_frontWing.Topspeed * scales[0] + m_rearWing.Topspeed * scales[1] + m_suspension.Topspeed * scales[2] + m_brakes.Topspeed * scales[3] + m_engine.Topspeed * scales[4] + m_gearbox.Topspeed * scales[5];
    }

	public float Acceleration( float[] scales ) {
		return m_frontWing.Acceleration * scales[0] + m_rearWing.Acceleration * scales[1] + m_suspension.Acceleration * scales[2] + m_brakes.Acceleration * scales[3] + m_engine.Acceleration * scales[4] + m_gearbox.Acceleration * scales[5];
    }

	public float Deceleration( float[] scales ) {
		return m_frontWing.Deceleration * scales[0] + m_rearWing.Deceleration * scales[1] + m_suspension.Deceleration * scales[2] + m_brakes.Deceleration * scales[3] + m_engine.Deceleration * scales[4] + m_gearbox.Deceleration * scales[5];
	}

	public float FuelEfficiency( float[] scales ) {
		return m_frontWing.Fuelefficiency * scales[0] + m_rearWing.Fuelefficiency * scales[1] + m_suspension.Fuelefficiency * scales[2] + m_brakes.Fuelefficiency * scales[3] + m_engine.Fuelefficiency * scales[4] + m_gearbox.Fuelefficiency * scales[5];
	}

	public float HighSpeedCorners( float[] scales ) {
		return m_frontWing.Highspeedcorners * scales[0] + m_rearWing.Highspeedcorners * scales[1] + m_suspension.Highspeedcorners * scales[2] + m_brakes.Highspeedcorners * scales[3] + m_engine.Highspeedcorners * scales[4] + m_gearbox.Highspeedcorners * scales[5];
	}

	public float MedSpeedCorners( float[] scales ) {
		return m_frontWing.Medspeedcorners * scales[0] + m_rearWing.Medspeedcorners * scales[1] + m_suspension.Medspeedcorners * scales[2] + m_brakes.Medspeedcorners * scales[3] + m_engine.Medspeedcorners * scales[4] + m_gearbox.Medspeedcorners * scales[5];
	}

	public float LowSpeedCorners( float[] scales ) {
		return m_frontWing.Lowspeedcorners * scales[0] + m_rearWing.Lowspeedcorners * scales[1] + m_suspension.Lowspeedcorners * scales[2] + m_brakes.Lowspeedcorners * scales[3] + m_engine.Lowspeedcorners * scales[4] + m_gearbox.Lowspeedcorners * scales[5];
	}

	/// <summary>
	/// Unweighted sum of the six slots' Reliability values.
	/// </summary>
	public float TotalReliability() {
		return m_frontWing.Reliability + m_rearWing.Reliability + m_suspension.Reliability + m_brakes.Reliability + m_engine.Reliability + m_gearbox.Reliability;
	}

	public float FrontWingReliabilityFactor {
		// Scales Reliability by 0.01, so 80 becomes 0.8; the five properties below do the same for
		// their slots.
		get { return m_frontWing.Reliability * (0.01f); }
	}
	public float RearWingReliabilityFactor {
		get { return m_rearWing.Reliability * (0.01f); }
	}
	public float SuspensionReliabilityFactor {
		get { return m_suspension.Reliability * (0.01f); }
	}
	public float BrakesReliabilityFactor {
		get { return m_brakes.Reliability * (0.01f); }
	}
	public float EngineReliabilityFactor {
		get { return m_engine.Reliability * (0.01f); }
	}
	public float GearboxReliabilityFactor {
		get { return m_gearbox.Reliability * (0.01f); }
	}

	/// <summary>
	/// If it's not a driver, check equipped items
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public bool isEquipped( CarComponent item ) {

		CarComponent[] equiped = {
			m_frontWing,
			m_rearWing,
			m_suspension,
			m_brakes,
			m_engine,
			m_gearbox
		};

		foreach ( CarComponent equippedItem in equiped ) {
			// Compares guids only, so an equipped item matches the argument whatever its level.
			if ( equippedItem.Guid == item.Guid )
				return true;
		}
		return false;
	}

	public void SetEquippedItem( CarComponent item, CarComponentType componentType ) {
		switch ( componentType ) {
			case CarComponentType.FRONTWING:
				this.m_frontWing = item;
                break;
			case CarComponentType.REARWING:
				this.m_rearWing = item;
                break;
			case CarComponentType.SUSPENSION:
				this.m_suspension = item;
                break;
			case CarComponentType.BRAKES:
				this.m_brakes = item;
                break;
			case CarComponentType.ENGINE:
				this.m_engine = item;
                break;
			case CarComponentType.GEARBOX:
				this.m_gearbox = item;
                break;
			default:
				throw new ArgumentOutOfRangeException( "componentType", componentType, null );
		}

		// Raised only after a slot is assigned; an unknown componentType has already thrown, so no
		// event fires for it.
		EventRouter.Global.RouteEvent( F1EventCode.LoadoutChanged );
	}

	/// <summary>
	/// Returns whatever is stored, including null for a slot never set.
	/// </summary>
	public CarComponent GetEquippedItem( CarComponentType componentType ) {
		switch ( componentType ) {
			case CarComponentType.FRONTWING:
				return m_frontWing;
			case CarComponentType.REARWING:
				return m_rearWing;
			case CarComponentType.SUSPENSION:
				return m_suspension;
			case CarComponentType.BRAKES:
				return m_brakes;
			case CarComponentType.ENGINE:
				return m_engine;
			case CarComponentType.GEARBOX:
				return m_gearbox;
			default:
				throw new ArgumentOutOfRangeException( "componentType", componentType, null );
		}

	}
}
