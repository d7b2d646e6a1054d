using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Worksheet of driver rows, one per guid and level.
/// </summary>
public class Drivers : ScriptableObject, IGoogleWorksheet
{
	public DriversData[] dataArray;

	public void SetEntries(IEnumerable entries)
	{
		dataArray = entries.Cast<DriversData>().ToArray();
	}
}
