/// <summary>
/// Two localisation filter modes, with ALL_KEYS at zero as the default value.
/// </summary>
public enum LocalisationFilters
{
    ALL_KEYS,
    CUSTOM
}
