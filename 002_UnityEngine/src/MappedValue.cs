/*
 * Maps a value from the Input range to the clamped Output range. Sample(200) with Input 0..400 and
 * Output 0.8..1 gives 0.9, and Lerp skips the Input step.
 */
using UnityEngine;

[System.Serializable]
public struct MappedValue
{
	public Vector2 Input;
	public Vector2 Output;

	public float Sample( float v )
	{
		return Mathf.Lerp( Output.x, Output.y, Mathf.Clamp( ( v - Input.x ) / ( Input.y - Input.x ), 0f, 1f ) );
	}

	public float Lerp( float t )
	{
		return Mathf.Lerp( Output.x, Output.y, Mathf.Clamp( t, 0f, 1f ) );
	}
}
