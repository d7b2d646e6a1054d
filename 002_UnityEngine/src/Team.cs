/// <summary>
/// Thirteen team values, from Player at zero to Safety at twelve.
/// </summary>
public enum Team
{
    Player,
    Opponent,
    Mercedes,
    Ferrari,
    Redbull,
    Forceindia,
    Williams,
    Renault,
    Tororosso,
    Haas,
    Mclaren,
    Sauber,
    Safety
}
