/*
 * Serializable reward definition for one promotion ad. A currency counts only when its amount is
 * above zero. IsCrate depends only on CrateType, not on NumberOfCrates, so one ad can grant
 * currencies and crates together.
 */
using System;
using UnityEngine;

[Serializable]
public struct WTEPromotionAd
{
    [Tooltip("Only users internally for identifying")]
    public string           Id;

    public string           CustomLabel;
    public Sprite           CustomSprite;

    [Header("Ad")]
    public string           FuseCustomZone;

    [Header("Currencies")]
    public int              SoftCurrency;
    public int              PremiumCurrency;

    [Header("Crates")]
    public CrateType        CrateType;
    public int              NumberOfCrates;

    public bool             IsCrate             { get { return CrateType != CrateType.None; } }
    public bool             IsSoftCurrency      { get { return SoftCurrency > 0; } }
    public bool             IsPremiumCurrency   { get { return PremiumCurrency > 0; } }
}
