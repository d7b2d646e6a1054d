/*
 * Holds one driver record as Unity-serializable data, with a private [SerializeField] field behind
 * each public property that reads and writes it unchanged. Nothing here clamps the skill values or
 * ties the upgrade costs to Level, so those numbers are kept exactly as assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class DriversData
{
	[SerializeField] private String name;
	public String Name { get { return name; } set { name = value; } }

	/// <summary>
	/// Tagname is kept as a separate string alongside Name, and setting one does not change the
	/// other.
	/// </summary>
	[SerializeField] private String tagname;
	public String Tagname { get { return tagname; } set { tagname = value; } }

	[SerializeField] private String guid;
	public String Guid { get { return guid; } set { guid = value; } }

	[SerializeField] private Int32 level;
	public Int32 Level { get { return level; } set { level = value; } }

	[SerializeField] private Int32 braking;
	public Int32 Braking { get { return braking; } set { braking = value; } }

	[SerializeField] private Int32 cornering;
	public Int32 Cornering { get { return cornering; } set { cornering = value; } }

	[SerializeField] private Int32 overtaking;
	public Int32 Overtaking { get { return overtaking; } set { overtaking = value; } }

	[SerializeField] private Int32 blocking;
	public Int32 Blocking { get { return blocking; } set { blocking = value; } }

	[SerializeField] private Int32 smoothness;
	public Int32 Smoothness { get { return smoothness; } set { smoothness = value; } }

	[SerializeField] private Int32 stamina;
	public Int32 Stamina { get { return stamina; } set { stamina = value; } }

	/// <summary>
	/// The backing field is all lower case while the property is CardsToUpgrade, and saved data is
	/// keyed by the field name.
	/// </summary>
	[SerializeField] private Int32 cardstoupgrade;
	public Int32 CardsToUpgrade { get { return cardstoupgrade; } set { cardstoupgrade = value; } }

	[SerializeField] private Rarity rarity;
	public Rarity RARITY { get { return rarity; } set { rarity = value; } }

	[SerializeField] private Int32 coinstoupgrade;
	public Int32 CoinsToUpgrade { get { return coinstoupgrade; } set { coinstoupgrade = value; } }

	[SerializeField] private String icon;
	public String Icon { get { return icon; } set { icon = value; } }

}
