/*
 * Three numbers, one per engine mode. GetValueForEngineMode picks one and throws a UnityException
 * for any other mode value.
 */
using UnityEngine;

[System.Serializable]
public struct EngineModeValue
{
	public float Low;
	public float Neutral;
	public float Overtake;

	public float GetValueForEngineMode( EEngineMode mode )
	{
		switch( mode )
		{
		case EEngineMode.Low:		return Low;
		case EEngineMode.Neutral:	return Neutral;
		case EEngineMode.Overtake:	return Overtake;
		}

		throw new UnityException( "Invalid engine mode " + mode );
	}
}
