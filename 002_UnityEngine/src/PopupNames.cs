/// <summary>
/// Popup identifiers with explicit values, from None at 0 to LeaderboardPopup at 8.
/// </summary>
public enum PopupNames
{
    None = 0,
    ComponentPopup = 1,
    CardStatsPopup = 2,
    CrateInfoPopup = 3,
    YesNoPopup = 4,
    RankingPopup = 5,
    WTEPopup = 6,
    PlayerProfilePopup = 7,
    LeaderboardPopup = 8
}
