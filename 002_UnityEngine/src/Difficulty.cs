/// <summary>
/// Three difficulty levels, from Easy at zero to Hard at two.
/// </summary>
public enum Difficulty
{
    Easy,
    Medium,
    Hard
}
