/*
 * Serializable bundle of five float tuning values for car health and damage scaling.
 */
using System;

[Serializable]
public struct CarDamage
{
    public float Health;
    public float MinDamageThreshold;
    public float CooldownDuration;
    public float ImpactDamageScale;
    public float AttackModeDamageScale;
}
