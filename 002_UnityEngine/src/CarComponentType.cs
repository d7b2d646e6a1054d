/// <summary>
/// Six car component kinds numbered zero to five, with no None entry.
/// </summary>
public enum CarComponentType
{
    FRONTWING,
    REARWING,
    SUSPENSION,
    BRAKES,
    ENGINE,
    GEARBOX
}
