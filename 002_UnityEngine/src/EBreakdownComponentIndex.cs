/// <summary>
/// Indexes a car's per-component reliability and breakdown arrays, in the order CarLoadout reads
/// its scales: front wing, rear wing, suspension, brakes, engine, gearbox. Count is the array size.
/// </summary>
public enum EBreakdownComponentIndex
{
    FrontWing,
    RearWing,
    Suspension,
    Brakes,
    Engine,
    Gearbox,
    Count
}
