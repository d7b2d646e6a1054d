/*
 * Serializable reliability tuning numbers with no behaviour of their own.
 */
using UnityEngine;

[System.Serializable]
public class CarReliability
{
	public float MinRandom;
	public float MaxRandom;
	public float DegradationFactor;
}
