/*
 * Holds one front wing record as serializable data: name, guid, rarity, reliability and six
 * performance stats, each a private [SerializeField] field with a public property that passes
 * values through unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class FrontWingData
{
	/// <summary>
	/// Name and Guid are plain strings, with no uniqueness or format check here.
	/// </summary>
	[SerializeField] private String name;
	public String Name { get { return name; } set { name = value; } }

	[SerializeField] private String guid;
	public String Guid { get { return guid; } set { guid = value; } }

	[SerializeField] private Rarity rarity;
	public Rarity RARITY { get { return rarity; } set { rarity = value; } }

	/// <summary>
	/// Reliability and the stats are independent integers, and no range, total or cap is enforced,
	/// so negative values are stored as given.
	/// </summary>
	[SerializeField] private Int32 reliability;
	public Int32 Reliability { get { return reliability; } set { reliability = value; } }

	[SerializeField] private Int32 topspeed;
	public Int32 Topspeed { get { return topspeed; } set { topspeed = value; } }

	[SerializeField] private Int32 acceleration;
	public Int32 Acceleration { get { return acceleration; } set { acceleration = value; } }

	[SerializeField] private Int32 deceleration;
	public Int32 Deceleration { get { return deceleration; } set { deceleration = value; } }

	[SerializeField] private Int32 lowspeedcorners;
	public Int32 Lowspeedcorners { get { return lowspeedcorners; } set { lowspeedcorners = value; } }

	[SerializeField] private Int32 medspeedcorners;
	public Int32 Medspeedcorners { get { return medspeedcorners; } set { medspeedcorners = value; } }

	[SerializeField] private Int32 highspeedcorners;
	public Int32 Highspeedcorners { get { return highspeedcorners; } set { highspeedcorners = value; } }

	[SerializeField] private Int32 fuelefficiency;
	public Int32 Fuelefficiency { get { return fuelefficiency; } set { fuelefficiency = value; } }

}
