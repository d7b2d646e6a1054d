/// <summary>
/// None is -1, so Sunny is 0 and therefore the default.
/// </summary>
public enum WeatherType
{
    None = -1,
    Sunny,
    PartlyCloudy,
    Cloudy,
    LightRain,
    HeavyRain
}
