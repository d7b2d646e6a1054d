using UnityEngine;

/// <summary>
/// Holds one tuning value per tyre type; pick the right one with GetValueForTyreType.
/// </summary>
[System.Serializable]
public struct TyreValue
{
	public float Soft;
	public float Medium;
	public float Hard;
	public float Intermediate;
	public float Wet;

	public float GetValueForTyreType( ETyreType type )
	{
		switch( type )
		{
		case ETyreType.Soft:			return Soft;
		case ETyreType.Medium:			return Medium;
		case ETyreType.Hard:			return Hard;
		case ETyreType.Intermediate:	return Intermediate;
		case ETyreType.Wet:				return Wet;
		}

		// None has no value, so it throws instead of falling back to a default.
		throw new UnityException( "Invalid tyre type " + type );
	}
}
