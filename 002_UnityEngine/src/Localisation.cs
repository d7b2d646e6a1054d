using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Worksheet of text rows, one per localisation key.
/// </summary>
public class Localisation : ScriptableObject, IGoogleWorksheet
{
	public LocalisationData[] dataArray;

	public void SetEntries(IEnumerable entries)
	{
		dataArray = entries.Cast<LocalisationData>().ToArray();
	}
}
