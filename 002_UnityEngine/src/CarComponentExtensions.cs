using System;
using System.Linq;

/// <summary>
/// Lookups on the card worksheets. A table has one row per guid and level; asked for a level it
/// lacks (level 0 means not owned), a lookup gives the guid's nearest level instead.
/// </summary>
public static class CarComponentExtensions
{
	/// <summary>
	/// Returns null when the guid is not in this list. foundLevelled is true only for an exact
	/// level match.
	/// </summary>
	public static CarComponent GetComponent(this CarComponentList list, string guid, int level, out bool foundLevelled)
	{
		var component = list.dataArray.Where(x => x.Guid == guid).OrderBy(x => Math.Abs(x.Level - level)).FirstOrDefault();
		foundLevelled = component != null && component.Level == level;
		return component;
	}

	public static CarComponent GetComponent(this CarComponentList list, string guid, int level)
	{
		bool foundLevelled;
		return list.GetComponent(guid, level, out foundLevelled);
	}

	/// <summary>
	/// One row per guid, in sheet order.
	/// </summary>
	public static CarComponent[] GetUniqueItems(this CarComponentList list)
	{
		return list.dataArray.GroupBy(x => x.Guid).Select(x => x.First()).ToArray();
	}

	/// <summary>
	/// The nearest level to level + levelOffset; callers pass 0 for the offset.
	/// </summary>
	public static DriversData GetDriver(this Drivers drivers, string guid, int level, int levelOffset = 0)
	{
		return drivers.dataArray.Where(x => x.Guid == guid).OrderBy(x => Math.Abs(x.Level - level - levelOffset)).FirstOrDefault();
	}

	public static DriversData[] GetUniqueDrivers(this Drivers drivers)
	{
		return drivers.dataArray.GroupBy(x => x.Guid).Select(x => x.First()).ToArray();
	}

	/// <summary>
	/// How each attribute changes from equipped to other: top speed, acceleration, deceleration,
	/// low, medium and high speed corners, fuel efficiency, reliability.
	/// </summary>
	public static int[] CompareAttributes(CarComponent equipped, CarComponent other)
	{
		return new int[] {
			other.Topspeed - equipped.Topspeed,
			other.Acceleration - equipped.Acceleration,
			other.Deceleration - equipped.Deceleration,
			other.Lowspeedcorners - equipped.Lowspeedcorners,
			other.Medspeedcorners - equipped.Medspeedcorners,
			other.Highspeedcorners - equipped.Highspeedcorners,
			other.Fuelefficiency - equipped.Fuelefficiency,
			other.Reliability - equipped.Reliability
		};
	}
}
