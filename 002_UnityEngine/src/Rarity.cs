/// <summary>
/// Three rarity tiers, from Common at zero to Epic at two.
/// </summary>
public enum Rarity
{
    Common,
    Rare,
    Epic
}
