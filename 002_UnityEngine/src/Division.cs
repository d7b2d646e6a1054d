/// <summary>
/// Thirteen ranked divisions, numbered from zero for Beginner to twelve for Legend.
/// </summary>
public enum Division
{
    Beginner,
    ProspectI,
    ProspectII,
    ProspectIII,
    ChallengerI,
    ChallengerII,
    ChallengerIII,
    ExpertI,
    ExpertII,
    ExpertIII,
    Champion,
    SuperChampion,
    Legend
}
