using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Worksheet of division rows, one per Division in enum order.
/// </summary>
public class Divisions : ScriptableObject, IGoogleWorksheet
{
	public DivisionsData[] dataArray;

	public void SetEntries(IEnumerable entries)
	{
		dataArray = entries.Cast<DivisionsData>().ToArray();
	}
}
