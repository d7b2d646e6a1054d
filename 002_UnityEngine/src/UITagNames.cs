/// <summary>
/// Six UI tag values, from None at zero to Custom at five.
/// </summary>
public enum UITagNames
{
    None,
    Default,
    Button1,
    Button2,
    Button3,
    Custom
}
