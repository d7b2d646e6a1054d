/*
 * Describes one division's settings as serializable data: a card drop multiplier and counts of
 * promotion, relegation and reward slots, each behind a pass-through property.
 */
using System;
using UnityEngine;

[Serializable]
public class DivisionsData
{
	[SerializeField] private Division division;
	public Division DIVISION { get { return division; } set { division = value; } }

	/// <summary>
	/// This is a float, unlike the integer slot counts, so fractional multipliers survive
	/// serialization.
	/// </summary>
	[SerializeField] private float carddropmultiplier;
	public float Carddropmultiplier { get { return carddropmultiplier; } set { carddropmultiplier = value; } }

	[SerializeField] private Int32 promotionslots;
	public Int32 Promotionslots { get { return promotionslots; } set { promotionslots = value; } }

	[SerializeField] private Int32 relegationslots;
	public Int32 Relegationslots { get { return relegationslots; } set { relegationslots = value; } }

	[SerializeField] private Int32 rewardslots;
	public Int32 Rewardslots { get { return rewardslots; } set { rewardslots = value; } }

}
