/// <summary>
/// Two options: the specified types only, or those types plus their derived types.
/// </summary>
public enum LimitToTypeListOptions
{
    SpecifiedOnly,
    SpecifiedAndDerived
}
