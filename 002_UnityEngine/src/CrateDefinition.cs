/*
 * Builds a random crate prize list: currency prizes are rolled first, then card prizes, and the
 * list is then trimmed toward m_numberOfPrizes by merging EPIC and then RARE entries and dropping
 * PREMIUM and then CASH. If the list is still short, card stacks are split until the count is
 * reached or no card prize remains. Each GeneratePrizeList call assigns a new m_prizes list, and
 * every helper reads and changes that shared field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[CreateAssetMenu(menuName = "NORSARIA/Prototype/Crate Definition")]
public class CrateDefinition : ScriptableObject {

	[SerializeField] private CrateType m_type = CrateType.Standard;
	[SerializeField] private int m_numberOfPrizes = 3;
	[SerializeField] private float m_softCurrencyChance = 1f;
	[SerializeField] private int m_softCurrencyMin = 40;
	[SerializeField] private int m_softCurrencyMax = 42;

	[SerializeField] private float m_premiumCurrencyChance = 0.5f;
	[SerializeField] private int m_premiumCurrencyMin = 10;
	[SerializeField] private int m_premiumCurrencyMax = 12;

	[SerializeField] private int m_totalGuaranteedCards = 2;
	[SerializeField] private int m_guaranteedRare = 0;
	[SerializeField] private int m_guaranteedEpic = 0;

	public int GuaranteedTotalCards { get { return m_totalGuaranteedCards; } }
	public int GuaranteedRareCards { get { return m_guaranteedRare; } }

	public int GuaranteedEpicCards { get { return m_guaranteedEpic; } }
	[SerializeField] private float m_extraRareChance;
	[SerializeField] private float m_extraEpicChance;

	/// <summary>
	/// Any type not handled by the switch gives an empty name.
	/// </summary>
	public string DisplayName {

		get {
			switch (m_type) {
			case CrateType.Epic:
				return "Epic";
			case CrateType.Free:
				return "Free";
			case CrateType.Gold:
				return "Gold";
			case CrateType.Pole:
				return "Pole";
			case CrateType.Standard:
				return "Standard";
			}

			return string.Empty; 
		} 
	}

	[SerializeField] private bool m_logSteps;

	private List<Prize> m_prizes;

	public List<Prize> GeneratePrizeList(float dropMultiplier = 1f)
	{
		Debug.Log (m_type);
		m_prizes = new List<Prize> ();

		AddCurrencies ();
		AddCards (dropMultiplier);

		if (m_logSteps) {
			foreach (Prize p in m_prizes) {
				Debug.Log (p.prize + " x" + p.amount);
			}
		}

		// Each trim step runs only while the list is still too long, so later steps may not run at
		// all.
		if (m_prizes.Count > m_numberOfPrizes) {
			ConsolidateSimilarPrizes ("EPIC");
		}

		if (m_prizes.Count > m_numberOfPrizes) {
			ConsolidateSimilarPrizes ("RARE");
		}
			

		if (m_prizes.Count > m_numberOfPrizes) {
			RemovePrizeIfExists ("PREMIUM");
		}

		if (m_prizes.Count > m_numberOfPrizes) {
			RemovePrizeIfExists ("CASH");
		}

		int i = 0;

		// When there are too few prizes, splits cycle through COMMON, RARE, COMMON, EPIC. A split
		// that finds no prize of its type adds nothing, so with no card prize at all the list stays
		// short.
		while (m_prizes.Count < m_numberOfPrizes && m_prizes.Any (x => x.prize == "COMMON" || x.prize == "RARE" || x.prize == "EPIC")) {
			switch (i % 4) {
			default:
			case 0:
			case 2:
				SplitPrize ("COMMON");
				break;
			case 1:
				SplitPrize ("RARE");
				break;
			case 3:
				SplitPrize ("EPIC");
				break;
			}
			++i;
		}

		if (m_logSteps) {
			foreach (Prize p in m_prizes) {
				Debug.LogWarning (p.prize + " x" + p.amount);
			}
		}

		return m_prizes;
	}

	const float k_overflowRatio = 0.2f;

	private void SplitPrize( string prizeToSplit ) {

		var prizesOfThatType = m_prizes.Where ( x => x.prize == prizeToSplit );

		// The stack with the largest amount is split. For example, 7 becomes 5, and a new stack of
		// 2 is added because CeilToInt(1.4) is 2. A stack of 1 stays at 1 through Math.Max and
		// still adds another 1, so the total amount grows.
		if(prizesOfThatType.Count() > 0 ) {
			var highestByAmount = prizesOfThatType.OrderByDescending( x => x.amount).First();

			var amountSplit = Mathf.CeilToInt( highestByAmount.amount * k_overflowRatio );

			highestByAmount.amount = Math.Max( 1, highestByAmount.amount - amountSplit);

			m_prizes.Add ( new Prize(prizeToSplit, amountSplit));

			if (m_logSteps) {
				Debug.LogError ("Splitting off " + amountSplit + " " + prizeToSplit + " into " + prizeToSplit);
			}
		}
	}

	private void RemovePrizeIfExists( string prizeType ) {
		m_prizes.RemoveAll ( x => x.prize == prizeType );
	}


	private void ConsolidateSimilarPrizes( string prizeType ) {
		if (m_logSteps) {
			Debug.LogError ("Consolidating " + prizeType);
		}

		var prizesOfThatType = m_prizes.Where( x => x.prize == prizeType);

		// A single entry is left as it is, so this step only shortens the list when there are at
		// least two entries of the type.
		if (prizesOfThatType.Count() > 1) {
			var total = prizesOfThatType.Sum (x => x.amount);

			m_prizes.RemoveAll (x => x.prize == prizeType);

			m_prizes.Add (new Prize (prizeType, total));
		}
	}

	private void AddCards( float multiplier = 1f)
	{
		// Guaranteed counts are scaled and then floored. For example, 2 cards with a multiplier of
		// 1.5 gives 3. The rare and epic grants, including the extra rolls, are subtracted from
		// the total. If the total drops to zero or below, no COMMON prize is added.
		int cardsLeftToAdd = Mathf.FloorToInt( m_totalGuaranteedCards * multiplier );
		int rareCardsCount = Mathf.FloorToInt( m_guaranteedRare * multiplier );
		int epicCardsCount = Mathf.FloorToInt( m_guaranteedEpic * multiplier );

		if (rareCardsCount > 0) {
			m_prizes.Add (new Prize ("RARE", rareCardsCount));
			cardsLeftToAdd -= rareCardsCount;
		}

		if (UnityEngine.Random.Range (0f, 1f) < m_extraRareChance) {
			m_prizes.Add (new Prize ("RARE", 1));
			cardsLeftToAdd--;
		}


		if (epicCardsCount > 0) {
			m_prizes.Add (new Prize ("EPIC", epicCardsCount));
			cardsLeftToAdd -= epicCardsCount;
		}

		if (UnityEngine.Random.Range (0f, 1f) < m_extraEpicChance) {
			m_prizes.Add (new Prize ("EPIC", 1));
			cardsLeftToAdd--;
		}

		if (cardsLeftToAdd > 0) {
			m_prizes.Add (new Prize ("COMMON", cardsLeftToAdd));
		}
	}

	private void AddCurrencies()
	{
		if (UnityEngine.Random.Range (0f, 1f) < m_softCurrencyChance) {
			int amount = UnityEngine.Random.Range (m_softCurrencyMin, m_softCurrencyMax + 1);

			// The rolled amount is rounded to a multiple of 100. For example, 250 becomes 2.5,
			// which Mathf.RoundToInt rounds to the even 2, giving 200.
			amount = Mathf.RoundToInt (Mathf.RoundToInt (amount / 100f) * 100f);

			m_prizes.Add (new Prize ("CASH", amount));
		}

		if (UnityEngine.Random.Range (0f, 1f) < m_premiumCurrencyChance) {
			// Int Random.Range excludes its maximum, so the +1 makes the max inclusive.
			int amount = UnityEngine.Random.Range (m_premiumCurrencyMin, m_premiumCurrencyMax + 1);

			m_prizes.Add (new Prize ("PREMIUM", amount));
		}
	}
}
