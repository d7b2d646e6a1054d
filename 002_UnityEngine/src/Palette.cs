using UnityEngine;

/// <summary>
/// Color and sprite lookups for vouchers, cards and tyres, shared through a single asset instance.
/// </summary>
[CreateAssetMenu(fileName = "Palette", menuName = "Zalnovia/Palette", order = 0)]
public class Palette : SingletonScriptableObject<Palette>
{
    [Header("Vouchers")]
    [SerializeField]
    private Color voucherCommonColor;
    [SerializeField]
    private Color voucherRareColor;
    [SerializeField]
    private Color voucherEpicColor;
    [SerializeField]
    private Color voucherLegendaryColor;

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
    [SerializeField] private Color tyreDryColor = Color.white;

    [SerializeField] private Sprite tyreSoftSprite = null;
    [SerializeField] private Sprite tyreHardSprite = null;
    [SerializeField] private Sprite tyreWetSprite = null;
    [SerializeField] private Sprite tyreDryUsedSprite = null;
    [SerializeField] private Sprite tyreDryNewSprite = null;
    [SerializeField] private Sprite tyreDryUsedIconSprite = null;
    [SerializeField] private Sprite tyreDryNewIconSprite = null;
    [SerializeField] private Sprite DryTyreLap = null;
    [SerializeField] private Sprite WetTyreLap = null;
    [SerializeField] private Sprite UsedTyreLap = null;

    /// <summary>
    /// Matches the exact rarity strings, case-sensitive; any other value, including null, falls
    /// back to white.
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

    /// <summary>
    /// Same string rules as VoucherRarity, but reads the card colours, so vouchers and cards can
    /// differ per rarity.
    /// </summary>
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

            // Both dry variants share one colour; only their sprites differ.
            case ETyreType.DryUsed:
            case ETyreType.DryNew:
                return tyreDryColor;
        }

        return Color.white;
    }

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
            case ETyreType.DryUsed:
                return tyreDryUsedSprite;
            case ETyreType.DryNew:
                return tyreDryNewSprite;
        }

        // Unlisted types such as None get the soft sprite rather than null, so an image never goes
        // blank.
        return tyreSoftSprite;
    }

    /// <summary>
    /// Only dry tyres have icons; every other type returns null, so callers must handle a missing
    /// sprite.
    /// </summary>
    public Sprite TyressIconSprite(ETyreType type)
    {
        switch(type)
        {
            case ETyreType.DryNew:
                return tyreDryNewIconSprite;
            case ETyreType.DryUsed:
                return tyreDryUsedIconSprite;
        }

        return null;
    }

    /// <summary>
    /// The default label sits on the DryNew case, so Soft, Hard and None all get the dry reference
    /// lap sprite.
    /// </summary>
    public Sprite TyreReferanceLap(ETyreType type)
    {
        switch (type)
        {
            default:
            case ETyreType.DryNew:
                return DryTyreLap;
            case ETyreType.DryUsed:
                return UsedTyreLap;
            case ETyreType.Wet:
                return WetTyreLap;
        }
    }
}
