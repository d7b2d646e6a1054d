/*
 * Holds one brakes record as plain serializable data. Each private field carries [SerializeField]
 * so Unity stores it, and a matching public property reads and writes it with no checks, so any
 * Int32 value, including a negative one, is accepted.
 */
using System;
using UnityEngine;

[Serializable]
public class BrakesData
{
	/// <summary>
	/// Unity serializes by field name, so renaming a field such as this one loses values already
	/// saved under the old name.
	/// </summary>
	[SerializeField] private String name;
	public String Name { get { return name; } set { name = value; } }

	[SerializeField] private String guid;
	public String Guid { get { return guid; } set { guid = value; } }

	[SerializeField] private Int32 level;
	public Int32 Level { get { return level; } set { level = value; } }

	[SerializeField] private Int32 ts;
	public Int32 TS { get { return ts; } set { ts = value; } }

	[SerializeField] private Int32 acc;
	public Int32 ACC { get { return acc; } set { acc = value; } }

	[SerializeField] private Int32 dec;
	public Int32 DEC { get { return dec; } set { dec = value; } }

	[SerializeField] private Int32 lsc;
	public Int32 LSC { get { return lsc; } set { lsc = value; } }

	[SerializeField] private Int32 msc;
	public Int32 MSC { get { return msc; } set { msc = value; } }

	[SerializeField] private Int32 hsc;
	public Int32 HSC { get { return hsc; } set { hsc = value; } }

	[SerializeField] private Int32 fuelefficiency;
	public Int32 Fuelefficiency { get { return fuelefficiency; } set { fuelefficiency = value; } }

	[SerializeField] private Int32 reliability;
	public Int32 Reliability { get { return reliability; } set { reliability = value; } }
	
	[SerializeField] private Rarity rarity;
	public Rarity RARITY { get { return rarity; } set { rarity = value; } }

}
