/// <summary>
/// Six crate kinds, with None at zero as the default value.
/// </summary>
public enum CrateType
{
    None,
    Free,
    Standard,
    Gold,
    Epic,
    Pole
}
