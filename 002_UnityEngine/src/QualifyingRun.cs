/// <summary>
/// One finished qualifying run: the set-up the car ran with and the lap time it set.
/// </summary>
public struct QualifyingRun
{
    public int Laps;
    public ETyreType Tyres;
    public float Aero;
    public float Gears;
    public float Time;

    public QualifyingRun(int laps, ETyreType tyres, float aero, float gears, float time)
    {
        Laps = laps;
        Tyres = tyres;
        Aero = aero;
        Gears = gears;
        Time = time;
    }
}
