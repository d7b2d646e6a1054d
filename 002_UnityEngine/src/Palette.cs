/*
 * Keeps the designer-set colours and sprites that UI code looks up by enum value or rarity string.
 * Array-backed lookups cast the enum straight to an index. Each of those serialized arrays
 * therefore needs one entry per enum value, in declaration order, and a short array throws
 * IndexOutOfRangeException. Switch-based lookups instead fall back to white, or to a default
 * sprite, for any value they don't list.
 */
using UnityEngine;

/// <summary>
/// Color and sprite lookups for vouchers, cards, tyres, teams, crates, currencies and weather, shared
/// through a single asset instance.
/// </summary>
[CreateAssetMenu(fileName = "Palette", menuName = "Zalnovia/Palette", order = 0)]
public class Palette : SingletonScriptableObject<Palette>
{
    /// <summary>
    /// Read only by VoucherRarity(string).
    /// </summary>
    [Header("Vouchers")]
    [SerializeField]
    private Color voucherCommonColor;
    [SerializeField]
    private Color voucherRareColor;
    [SerializeField]
    private Color voucherEpicColor;
    [SerializeField]
    private Color voucherLegendaryColor;

    /// <summary>
    /// Read by both CardRarity overloads; the Rarity overload goes through the string one.
    /// </summary>
    [Header("Cards")]
    [SerializeField]
    private Color cardCommonColor;
    [SerializeField]
    private Color cardRareColor;
    [SerializeField]
    private Color cardEpicColor;
    [SerializeField]
    private Color cardLegendaryColor;

    [Header("Tyres")]
    [SerializeField] private Color tyreSoftColor = Color.white;
    [SerializeField] private Color tyreHardColor = Color.white;
    [SerializeField] private Color tyreWetColor = Color.white;

    /// <summary>
    /// The soft sprite also serves as TyreSprite's fallback for None or any unlisted tyre type.
    /// </summary>
    [SerializeField] private Sprite tyreSoftSprite = null;
    [SerializeField] private Sprite tyreHardSprite = null;
    [SerializeField] private Sprite tyreWetSprite = null;
    /// <summary>
    /// Returned by TyreReferanceLap: wet tyres get WetTyreLap, every other type gets DryTyreLap.
    /// </summary>
    [SerializeField] private Sprite DryTyreLap = null;
    [SerializeField] private Sprite WetTyreLap = null;

    [Header("Teams")]
    public Color SafetyCar = Color.white;
    /// <summary>
    /// Indexed by the Team enum value, so it needs one colour per team.
    /// </summary>
    public Color[] TeamColors;
    /// <summary>
    /// GetRankSprite uses the index as given, so a caller holding a 1-based rank must subtract one
    /// (rank 1 reads element 0).
    /// </summary>
    [Tooltip("Rank sprites, element 0 = first place")]
    [SerializeField] private Sprite[] rankSprites;
    [Tooltip("Rank sprites for the selected player car, element 0 = first place")]
    [SerializeField] private Sprite[] friendlyRankSprites;

    [Header("Card Frames")]
    public Sprite StarterCardImage;
    public Sprite CommonCardImage;
    public Sprite RareCardImage;
    public Sprite EpicCardImage;
    /// <summary>
    /// ComponentImage casts the CarComponentType to int, so element order must follow the enum.
    /// </summary>
    [Tooltip("Indexed by CarComponentType")]
    [SerializeField] private Sprite[] componentImages;

    [Header("Card Comparison")]
    public Color CompareDeltaPositive = Color.green;
    public Color CompareDeltaNegative = Color.red;

    [Header("Currencies")]
    public Color SoftCurrency = Color.white;
    public Color PremiumCurrency = Color.white;
    public Sprite SoftCurrencyImage;
    public Sprite PremiumCurrencyImage;
    public Color GainResourceColor = Color.green;
    public Color LoseResourceColor = Color.red;

    /// <summary>
    /// The three crate arrays are parallel: one CrateType value reads the same index from each.
    /// </summary>
    [Header("Crates")]
    [Tooltip("Indexed by CrateType")]
    [SerializeField] private Color[] crateColors;
    [Tooltip("Indexed by CrateType")]
    [SerializeField] private Sprite[] crateOpenSprites;
    [Tooltip("Indexed by CrateType")]
    [SerializeField] private Sprite[] crateClosedSprites;

    [Header("Weather")]
    [Tooltip("Indexed by WeatherType, Sunny first")]
    [SerializeField] private Sprite[] weatherIcons;

    public Color SoftTyres => tyreSoftColor;
    public Color HardTyres => tyreHardColor;
    public Color WetTyres => tyreWetColor;

    /// <summary>
    /// The friendly flag only picks the array; neither array is bounds-checked.
    /// </summary>
    public Sprite GetRankSprite(int rankIndex, bool friendly) => friendly ? friendlyRankSprites[rankIndex] : rankSprites[rankIndex];
    public Sprite ComponentImage(CarComponentType type) => componentImages[(int)type];
    public Color Crate(CrateType type) => crateColors[(int)type];
    public Sprite CrateIconOpen(CrateType type) => crateOpenSprites[(int)type];
    public Sprite CrateIconClosed(CrateType type) => crateClosedSprites[(int)type];
    public Sprite WeatherIcon(WeatherType type) => weatherIcons[(int)type];

    /// <summary>
    /// The match is exact and case-sensitive, so "rare", an empty string or null matches no case
    /// and falls through to white.
    /// </summary>
    public Color VoucherRarity(string rarity)
    {
        switch (rarity)
        {
            case "Common":
                return voucherCommonColor;

            case "Rare":
                return voucherRareColor;

            case "Epic":
                return voucherEpicColor;

            case "Legendary":
                return voucherLegendaryColor;
        }

        return Color.white;
    }

    public Color CardRarity(string rarity)
    {
        switch (rarity)
        {
            case "Common":
                return cardCommonColor;

            case "Rare":
                return cardRareColor;

            case "Epic":
                return cardEpicColor;

            case "Legendary":
                return cardLegendaryColor;
        }

        return Color.white;
    }

    /// <summary>
    /// The rarity names match the strings CardRarity(string) reads.
    /// </summary>
    public Color CardRarity(Rarity rarity) => CardRarity(rarity.ToString());

    /// <summary>
    /// Only Rare and Epic have their own frames; every other Rarity value gets CommonCardImage, and
    /// StarterCardImage is never returned here.
    /// </summary>
    public Sprite CardRarityImage(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Rare:
                return RareCardImage;
            case Rarity.Epic:
                return EpicCardImage;
        }

        return CommonCardImage;
    }

    /// <summary>
    /// ETyreType.None, or any unlisted value, gives white, the same as the serialized defaults.
    /// </summary>
    public Color TyreColor(ETyreType type)
    {
        switch (type)
        {
            case ETyreType.Soft:
                return tyreSoftColor;

            case ETyreType.Hard:
                return tyreHardColor;

            case ETyreType.Wet:
                return tyreWetColor;
        }

        return Color.white;
    }

    /// <summary>
    /// Unlike TyreColor, an unlisted type or None returns the soft sprite rather than an empty
    /// value.
    /// </summary>
    public Sprite TyreSprite(ETyreType type)
    {
        switch (type)
        {
            case ETyreType.Soft:
                return tyreSoftSprite;
            case ETyreType.Hard:
                return tyreHardSprite;
            case ETyreType.Wet:
                return tyreWetSprite;
        }

        return tyreSoftSprite;
    }

    /// <summary>
    /// Wet tyres get the wet reference lap sprite; every other type gets the dry one.
    /// </summary>
    public Sprite TyreReferanceLap(ETyreType type)
    {
        switch (type)
        {
            default:
                return DryTyreLap;
            case ETyreType.Wet:
                return WetTyreLap;
        }
    }
}
