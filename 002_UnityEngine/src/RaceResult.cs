/// <summary>
/// Three race outcomes, with PlayerWon at zero as the default value.
/// </summary>
public enum RaceResult
{
    PlayerWon,
    RivalWon,
    Draw
}
