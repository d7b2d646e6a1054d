/*
 * Manages the player's crates: up to four slotted crates stored on the current save, a race-points
 * meter that grants a pole crate at 50 points, and a timed free crate. Slotted crates go into the
 * first empty slot, start their timer through BeginUnlockCrate, and open through OpenCrate, which
 * rolls prizes and empties the slot. Every open goes through GetPrizes, which turns a crate
 * definition into cash, premium currency and unique random cards. GetPrizes credits these to the
 * save and the card inventory and returns them as a queue. CrateSlot tracks one crate's unlock
 * timer, and Prize carries one reward id and amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName="F1/Prototype/Crate Inventory")]
public class CrateInventory : ScriptableObject {
    [SerializeField]
    private CardInventory m_cardInventory;
    [SerializeField]
    private Divisions m_divisions;

    public const int k_maxSlots = 4;
    public const int k_racePointsForCrate = 50;
    /// <summary>
    /// Probability that each card drawn in GetPrizes comes from the component pool rather than the
    /// driver pool.
    /// </summary>
    private const float k_driverRatio = 0.5f;
    public const int k_secsPerFreeCrate = 14400; // 4 hours

    [SerializeField]
    private CrateDefinition[] m_freeCrates;

    [SerializeField]
    private CrateDefinition[] m_standardCrates;

    [SerializeField]
    private CrateDefinition[] m_goldCrates;

    [SerializeField]
    private CrateDefinition[] m_epicCrates;

    [SerializeField]
    private CrateDefinition[] m_poleCrates;

    /// <summary>
    /// Counts slots whose timer has started and not yet expired; empty slots are skipped.
    /// </summary>
    public int NumUnlocking {
        get
        {
            int rtn = 0;
            for (int i = 0; i < ZalnoviaSaveManager<Save>.Current.m_crateSlots.Length; i++){
                if(ZalnoviaSaveManager<Save>.Current.m_crateSlots[i] != null && ZalnoviaSaveManager<Save>.Current.m_crateSlots[i].IsUnlocking)
                    rtn++;
            }
            return rtn;
        }
    }

    public CrateSlot GetCrateInSlot( int index ){
        // Returns null for an index outside 0 to k_maxSlots-1 or beyond the saved array, or when
        // no save is loaded, instead of throwing.
        if ( index >= 0 && index < k_maxSlots && ZalnoviaSaveManager<Save>.Current != null && ZalnoviaSaveManager<Save>.Current.m_crateSlots != null && index < ZalnoviaSaveManager<Save>.Current.m_crateSlots.Count() ) {
            return ZalnoviaSaveManager<Save>.Current.m_crateSlots[index];
        }
        return null;
    }

    public bool IsUnlocking() {
        foreach (CrateSlot slot in ZalnoviaSaveManager<Save>.Current.m_crateSlots) {
            if (slot != null && slot.IsUnlocking) {
                return true;
            }
        }
        return false;
    }

    public void OnWonRace() {
    }

    public void AddRaceCratePoints( int points ){
        Save save = ZalnoviaSaveManager<Save>.Current;
        // Clamped at the crate threshold: 40 progress plus 30 points stores 50, not 70.
        save.m_raceCrateProgress = Mathf.Min( save.m_raceCrateProgress + points, k_racePointsForCrate );
    }

    public void AddCrate( CrateType crateType ){
        // Fills the first empty slot. When every slot is taken, the method logs an error and the
        // crate is discarded.
        for ( int i = 0; i < ZalnoviaSaveManager<Save>.Current.m_crateSlots.Length; i++ ) {
            if ( ZalnoviaSaveManager<Save>.Current.m_crateSlots[i] == null ) {
                ZalnoviaSaveManager<Save>.Current.m_crateSlots[i] = new CrateSlot( crateType );
                Debug.Log( "New crate in slot " + i );
                return;
            }
        }
        Debug.LogError( "No space to add crate" );
    }

    public void RemoveCrate( int index ) {
        // Clearing the entry frees the slot for AddCrate.
        ZalnoviaSaveManager<Save>.Current.m_crateSlots[index] = null;
    }

    public void BeginUnlockCrate( int index ){
        // The slot must hold a crate; its unlock end time is computed from the current time.
        ZalnoviaSaveManager<Save>.Current.m_crateSlots[index].StartOpening();
        SaveManager.Save(); //to make sure our opening states persist
    }

    public int NumCrates {
        get {
            int num = 0;
            for ( int i = 0; i < ZalnoviaSaveManager<Save>.Current.m_crateSlots.Length; i++ ) {
                if ( ZalnoviaSaveManager<Save>.Current.m_crateSlots[i] != null ) {
                    num++;
                }
            }

            return num;
        }
    }

    public int SlotsFree{
        // Based on k_maxSlots rather than the saved array's length.
        get{ return k_maxSlots - NumCrates; }
    }

    public int RaceCrateProgress{
        get { return ZalnoviaSaveManager<Save>.Current.m_raceCrateProgress; }
    }

    public bool FreeCrateAvailable{
        get {
            // Uses local time, matching the DateTime.Now values that OpenFreeCrate stores.
            return NextFreeCrateDate <= DateTime.Now;
        }
    }
    public bool RaceCrateAvailable{
        get { return RaceCrateProgress >= k_racePointsForCrate; }
    }

    public DateTime NextFreeCrateDate{
        get { return ZalnoviaSaveManager<Save>.Current.m_nextFreeCrateTime; }
    }

    public double SecsTilNextFreeCrate(){
        // Becomes negative once the free crate is available.
        return (ZalnoviaSaveManager<Save>.Current.m_nextFreeCrateTime - DateTime.Now).TotalSeconds;
    }

    public CrateSlot InProgressSlot(){
        foreach ( CrateSlot slot in ZalnoviaSaveManager<Save>.Current.m_crateSlots ) {
            if ( slot != null && slot.IsUnlocking ) {
                return slot;
            }
        }
        return null;
    }

    public Queue<Prize> OpenFreeCrate(){
        TimeSpan freeCrateFrequency = TimeSpan.FromSeconds( k_secsPerFreeCrate );
        //The next free crate time is set using a sliding window. This means if you don't claim a crate for 1.5x frequency, you should still get those crates 
        // by the next 1.5x window. This would look something like
        // t=4 | A
        // t=8 | B
        // t=12 | No crate, as we should be at t=16
        // t=14 | C
        // t=16 | D
        // However, after a while we should jump to that (rounded) period, otherwise we could hypothetically get crates every 2 hours forever
        // getting endless accumed old prizes from missed days
            // AKA if the 'ideal' next crate date is to old, jump to the current date
        TimeSpan freeCrateJumpAhead = TimeSpan.FromSeconds( k_secsPerFreeCrate * 2 );

        // Example after the first free crate: with a stored time of 06:00 and now 20:00, 06:00
        // plus 4h is 10:00, earlier than 12:00 (now minus 8h), so the next crate is due
        // immediately. With a stored time of 10:00, 14:00 is not earlier than 12:00, so the next
        // crate is due at 24:00.
        DateTime idealNextDate = ZalnoviaSaveManager<Save>.Current.m_nextFreeCrateTime + freeCrateFrequency;

        //only allow for this 'free crate schedule restart' stuff *after* our first crate, so new players can experience the full 4 hours
        if( ZalnoviaSaveManager<Save>.Current.m_didOpenFirstFreeCrate && idealNextDate < DateTime.Now - freeCrateJumpAhead ) {
            idealNextDate = DateTime.Now;
        }
        else {
            //This handles someone opening multiple free crates in rapid succession
            // Treating the 'now' time as the "last" crate opened.
            idealNextDate = DateTime.Now + freeCrateFrequency; 
        }
        
        ZalnoviaSaveManager<Save>.Current.m_nextFreeCrateTime = idealNextDate;

        // Only the first free crate is saved here; later opens change the date without saving in
        // this method.
        if ( !ZalnoviaSaveManager<Save>.Current.m_didOpenFirstFreeCrate ) {
            ZalnoviaSaveManager<Save>.Current.m_didOpenFirstFreeCrate = true;
            SaveManager.Save();
        }

        return GetPrizes( 1, CrateType.Free );
    }

    public Queue<Prize> OpenRaceCrate() {
        // Progress resets to 0 whatever its value, and the prizes come from the Pole crate
        // definition.
        ZalnoviaSaveManager<Save>.Current.m_raceCrateProgress = 0;

        return GetPrizes( 1, CrateType.Pole ); 
    }

    public Queue<Prize> OpenCrate( int slot ){
        CrateSlot crate = ZalnoviaSaveManager<Save>.Current.m_crateSlots[slot];
        // Prizes are rolled and credited before the slot is cleared; the series is fixed at 1.
        Queue<Prize> prizes = GetPrizes( 1, crate.m_crateType );
        this.RemoveCrate( slot );
        return prizes;

    }

    /// <summary>
    /// series is 1-based: series 1 reads index 0 of the array for the crate type.
    /// </summary>
    public CrateDefinition GetCrateDefinition( int series, CrateType crateType ) {
        switch ( crateType ) {
            case CrateType.Free:
                return m_freeCrates[series - 1];
            case CrateType.Standard:
                return m_standardCrates[series - 1];
            case CrateType.Gold:
                return m_goldCrates[series - 1];
            case CrateType.Epic:
                return m_epicCrates[series - 1];
            case CrateType.Pole:
                return m_poleCrates[series - 1];
            default:
                throw new ArgumentOutOfRangeException( "crateType", crateType, null );
        }
    }

    private Queue<Prize> GetPrizes( int series, CrateType crateType ){
        int division = ZalnoviaSaveManager<Save>.Current.m_currentDivision;
        // The current division indexes the divisions table directly, and its card drop multiplier
        // is passed to the crate definition's prize generation.
        DivisionsData divisionData = m_divisions.dataArray[division];
        // Keyed by currency id or card guid, so each card appears at most once per crate.
        Dictionary<string, int> prizes = new Dictionary<string, int>();
        List<Prize> prizeList = GetCrateDefinition( series, crateType ).GeneratePrizeList( divisionData.Carddropmultiplier );

        int num_commons = 0;
        int num_rares = 0;
        int num_epics = 0;

        
        foreach ( Prize prize in prizeList ) {
            //Carefully add results, we don't wanna add a card twice!
            if ( prize.prize == Prize.k_cashPrize || prize.prize == Prize.k_premiumPrize ) {
                // Dictionary.Add throws on a repeated key, so the generated list must hold each
                // currency at most once.
                prizes.Add( prize.prize, prize.amount );
                continue;
            }

            Rarity rarity;
            // RARE and EPIC markers map to their rarities, and any other id is treated as Common.
            // The counters total the amounts for the CrateClaimed analytics call.
            if( prize.prize == Prize.k_rarePrize ) {
                rarity = Rarity.Rare;
                num_rares += prize.amount;
            }
            else if( prize.prize == Prize.k_epicPrize ) {
                rarity = Rarity.Epic;
                num_epics += prize.amount;
            } else {
                rarity = Rarity.Common;
                num_commons += prize.amount;
            }

            // keep trying to find a new prize
            bool found = false;
            // Redraws until it hits a card not yet awarded from this crate. The loop ends only
            // when such a card is drawn, so the pools need enough distinct cards of the rarity.
            while ( !found ) {
                //Get our random crate prizes
                string guid;
                // A roll below k_driverRatio draws a component, otherwise a driver; at 0.5 each is
                // equally likely.
                if ( UnityEngine.Random.Range( 0f, 1f ) < k_driverRatio )
                    guid = CardLibrary.Instance.GetRandomPrizeComponent( rarity ).Guid;
                else
                    guid = CardLibrary.Instance.GetRandomPrizeDriver( rarity ).Guid;

                if ( !prizes.ContainsKey(guid) ) {
                    prizes.Add( guid, prize.amount );
                    found = true;
                }
            }
        }// closes foreachprize

        Queue<Prize> prizeQueue = new Queue<Prize>();

        // Second pass applies each reward: currencies change the save's balances, and cards go
        // through AddCards, which also unlocks the item's level.
        foreach ( KeyValuePair<string, int> prize in prizes ) {
            prizeQueue.Enqueue( new Prize( prize.Key, prize.Value ) );
            //I hate that this isnt polymorphic, but im short on time for refactortime. and its only done in  2 places
            if ( prize.Key == Prize.k_cashPrize ) {
                ZalnoviaSaveManager<Save>.Current.ChangeSoftCurrency( prize.Value, "CratePrize");
                continue;
            }
            else if ( prize.Key == Prize.k_premiumPrize ) {
                ZalnoviaSaveManager<Save>.Current.ChangePremiumCurrency( prize.Value, "CratePrize" );
                continue;
            }  else {
                //This is a card/driver etc.
                //Add to our inventory
                string guid = prize.Key;
                int amount = prize.Value;
                m_cardInventory.AddCards( guid, amount );

                //Log our new overall inventory for analytics
                string name;
                string rarity;
                string type;
                if ( CardLibrary.Instance.IsDriver( guid ) ) {
                    // Level-1 rows supply only the name, rarity and type for analytics.
                    DriversData driver = CardLibrary.Instance.GetDriver( guid, 1 );
                    name = driver.Name;
                    rarity = driver.RARITY.ToString();
                    type = "DRIVER";
                }
                else {
                    CarComponent component = CardLibrary.Instance.GetComponent( guid, 1 );
                    name = component.Name;
                    rarity = component.RARITY.ToString();
                    type = CardLibrary.Instance.GetType( guid ).ToString();
                }
                ZalnoviaSingleton<AnalyticsCollector>.Get.AwardCard( name, amount, series, crateType, rarity, type );

                continue;
            }
        }

        ZalnoviaSingleton<AnalyticsCollector>.Get.CrateClaimed( crateType, num_commons, num_rares, num_epics );
        EventRouter.Global.RouteEvent( F1EventCode.CardsChanged );
        // Flags the new cards for notification; the save is not written in this method.
        ZalnoviaSaveManager<Save>.Current.m_showCardNotifications = true;

        return prizeQueue;
    }

}

[Serializable]
public class CrateSlot{
    public CrateType m_crateType;
    public bool m_begunUnlocking;
    /// <summary>
    /// MaxValue keeps a new slot neither unlocking nor unlocked until StartOpening sets a real
    /// date.
    /// </summary>
    public DateTime m_unlockDate = DateTime.MaxValue;

    public CrateSlot( CrateType crateType ){
        m_crateType = crateType;
    }

    public int HurryCost{
        get{
            // Minutes are truncated and then integer-divided: 45 minutes left gives 45/20 = 2,
            // plus 1 = 3. With under 20 minutes left, or a date passed by under 20 minutes, the
            // cost is 1.
            int mins = (int)(m_unlockDate - DateTime.Now).TotalMinutes;
            int rtn = ( mins / 20 ) + 1; // Its $1 every 20 minutes + a minimum of 1 
            return rtn;
        }
    }
    public bool IsUnlocking {
        // IsUnlocking and Unlocked are exclusive: both need m_begunUnlocking, and the date
        // comparison picks one.
        get { return m_begunUnlocking && m_unlockDate > DateTime.Now;}
    }

    public bool Unlocked {
        get { return m_begunUnlocking && m_unlockDate <= DateTime.Now; }
    }

    public void StartOpening(){
        m_begunUnlocking = true;
        // Pole crates have zero opening time, so starting one makes it Unlocked at once.
        m_unlockDate = DateTime.Now + OpeningTime( m_crateType );
    }

    public static TimeSpan OpeningTime(CrateType crateType){
        switch ( crateType ) {
            case CrateType.Free:
                return TimeSpan.FromHours( F1GameRules.Rules.HoursToUnlockFreeCrate );
            case CrateType.Standard:
                return TimeSpan.FromHours( F1GameRules.Rules.HoursToUnlockStandardCrate );
            case CrateType.Gold:
                return TimeSpan.FromHours( F1GameRules.Rules.HoursToUnlockGoldCrate );
            case CrateType.Epic:
                return TimeSpan.FromHours( F1GameRules.Rules.HoursToUnlockEpicCrate );
            case CrateType.Pole:
                return TimeSpan.Zero; //special crates don't need to be opened
            default:
                // Crate types not listed above throw.
                throw new ArgumentOutOfRangeException();
        }
    }
}

/// <summary>
/// prize holds one of the marker constants below or a card guid; amount is the count of currency or
/// cards.
/// </summary>
public class Prize{
    public const String k_cashPrize = "CASH";
    public const String k_premiumPrize = "PREMIUM";
    public const String k_rarePrize = "RARE";
    public const String k_epicPrize = "EPIC";
    public const String k_commonPrize = "COMMON"; //unused, actual commons have a guid
    public String prize;
    public int amount;

    public Prize( String prizeID, int amt ){
        prize = prizeID;
        amount = amt;
    }
}
