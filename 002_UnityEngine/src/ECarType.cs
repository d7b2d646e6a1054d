/// <summary>
/// Byte car kinds, with None at zero followed by four roles ending with SafetyCar at four.
/// </summary>
public enum ECarType : byte
{
    None,
    LocalPlayer,
    RemotePlayer,
    AI,
    SafetyCar
}
