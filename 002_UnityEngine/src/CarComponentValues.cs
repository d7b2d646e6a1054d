/*
 * Holds the ranges that turn each car component rating into a multiplier through
 * MappedValue.Sample. With the defaults, a TopSpeed rating of 200 gives (200 - 0) / 400 = 0.5,
 * which lerps to 0.9.
 */
using UnityEngine;

[System.Serializable]
public class CarComponentValues
{
	public MappedValue TopSpeed = new MappedValue{ Input = new Vector2( 0f, 400f ), Output = new Vector2( 0.8f, 1f ) };
	public MappedValue Acceleration = new MappedValue{ Input = new Vector2( 0f, 400f ), Output = new Vector2( 0.8f, 1f ) };
	public MappedValue Deceleration = new MappedValue{ Input = new Vector2( 0f, 400f ), Output = new Vector2( 0.8f, 1f ) };	
	/// <summary>
	/// Fuel efficiency uses a 0 to 30 input range, so a rating of 15 already maps halfway, to 0.9.
	/// </summary>
	public MappedValue FuelEfficiency = new MappedValue{ Input =  new Vector2( 0f, 30f ), Output = new Vector2( 0.8f, 1f ) };
	public MappedValue LowSpeedCorner = new MappedValue{ Input = new Vector2( 0f, 400f ), Output = new Vector2( 0.9f, 1f ) };
	public MappedValue MediumSpeedCorner = new MappedValue{ Input = new Vector2( 0f, 400f ), Output = new Vector2( 0.9f, 1f ) };
	public MappedValue HighSpeedCorner = new MappedValue{ Input = new Vector2( 0f, 400f ), Output = new Vector2( 0.9f, 1f ) };
}
