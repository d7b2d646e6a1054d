/// <summary>
/// Screen identifiers with explicit values from None at 0 to FTUEOutroScreen at 25; because each
/// number is fixed, members can be reordered without changing them. IScreenEventListener.GoToScreen
/// takes one of these as its target.
/// </summary>
public enum ScreenNames
{
    None = 0,
    HomeScreen = 1,
    RaceScreen = 2,
    SeriesScreen = 3,
    SendDriverOutScreen = 4,
    FootageCaptureScreen = 5,
    RankingScreen = 6,
    CountdownScreen = 7,
    GameModeScreen = 8,
    PitStopScreen = 9,
    StrategyScreen = 10,
    QualifyingScreen = 11,
    MatchmakingScreen = 12,
    RaceFinishedScreen = 13,
    TrackLoadingScreen = 14,
    CardsScreen = 15,
    LeaderboardScreen = 16,
    RaceWinningsScreen = 17,
    LeaderboardPositionUpdatedScreen = 18,
    BootScreen = 19,
    PauseScreen = 20,
    ForfeitScreen = 21,
    DivisionEndedScreen = 22,
    OpenCrateScreen = 23,
    FTUEIntroScreen = 24,
    FTUEOutroScreen = 25
}
