/// <summary>
/// Four button animation choices, with None at zero as the default value.
/// </summary>
public enum ButtonAnimationNames
{
    None,
    Default,
    PressureSensitive,
    Custom
}
