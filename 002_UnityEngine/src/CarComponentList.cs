using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Worksheet of car component rows, one per guid and level.
/// </summary>
public class CarComponentList : ScriptableObject, IGoogleWorksheet
{
	public CarComponent[] dataArray;

	public void SetEntries(IEnumerable entries)
	{
		dataArray = entries.Cast<CarComponent>().ToArray();
	}
}
