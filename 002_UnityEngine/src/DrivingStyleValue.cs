/*
 * Three numbers, one per driving style. GetValueForDrivingStyle picks one and throws a
 * UnityException for any other enum value.
 */
using UnityEngine;

[System.Serializable]
public struct DrivingStyleValue
{
    public float Conserve;
    public float Neutral;
    public float Attack;	

	public float GetValueForDrivingStyle( EDrivingStyle style )
	{
		switch( style )
		{
		case EDrivingStyle.Conserve:return Conserve;
		case EDrivingStyle.Neutral:	return Neutral;
        case EDrivingStyle.Attack:	return Attack;
		}

		throw new UnityException( "Invalid driving style " + style );
	}
}
