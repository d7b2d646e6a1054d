using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Worksheet of names for the simulated leaderboard rivals.
/// </summary>
public class FakeUsernames : ScriptableObject, IGoogleWorksheet
{
	public FakeUsernamesData[] dataArray;

	public void SetEntries(IEnumerable entries)
	{
		dataArray = entries.Cast<FakeUsernamesData>().ToArray();
	}
}
