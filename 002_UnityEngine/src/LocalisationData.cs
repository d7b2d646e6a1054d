/*
 * Holds one localisation row as serializable strings: Key, Wlimit, Wlimitexample and Notes, then
 * the EN through ZHTW columns, each behind a pass-through property. Nothing here picks a column or
 * falls back when one is empty or null, so callers choose which property to read.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalisationData
{
	[SerializeField] private String key;
	public String Key { get { return key; } set { key = value; } }

	/// <summary>
	/// Wlimit is stored as a String rather than a number, so any parsing is left to the reader.
	/// </summary>
	[SerializeField] private String wlimit;
	public String Wlimit { get { return wlimit; } set { wlimit = value; } }

	[SerializeField] private String wlimitexample;
	public String Wlimitexample { get { return wlimitexample; } set { wlimitexample = value; } }

	[SerializeField] private String notes;
	public String Notes { get { return notes; } set { notes = value; } }

	/// <summary>
	/// Adding a column needs both a new serialized field and a property, because Unity matches
	/// saved data by field name.
	/// </summary>
	[SerializeField] private String en;
	public String EN { get { return en; } set { en = value; } }

	[SerializeField] private String fr;
	public String FR { get { return fr; } set { fr = value; } }

	[SerializeField] private String de;
	public String DE { get { return de; } set { de = value; } }

	[SerializeField] private String it;
	public String IT { get { return it; } set { it = value; } }

	[SerializeField] private String es;
	public String ES { get { return es; } set { es = value; } }

	[SerializeField] private String esmx;
	public String ESMX { get { return esmx; } set { esmx = value; } }

	[SerializeField] private String ptbr;
	public String PTBR { get { return ptbr; } set { ptbr = value; } }

	[SerializeField] private String ja;
	public String JA { get { return ja; } set { ja = value; } }

	[SerializeField] private String ko;
	public String KO { get { return ko; } set { ko = value; } }

	[SerializeField] private String ru;
	public String RU { get { return ru; } set { ru = value; } }

	[SerializeField] private String zhcn;
	public String ZHCN { get { return zhcn; } set { zhcn = value; } }

	[SerializeField] private String zhtw;
	public String ZHTW { get { return zhtw; } set { zhtw = value; } }

}
