/*
 * Drives a weather factor that moves between random targets within MinWeatherFactor to
 * MaxWeatherFactor, one target per cycle of randomised length. Init must run before Advance,
 * because it picks the first cycle length and two factors, and Advance reads that length. Advance
 * then moves time forward and interpolates the current factor. Weather types come from fixed
 * thresholds on the cycle's start and end factors, and temperature falls as the factor rises.
 */
using UnityEngine;

//------------------------------------------------------------------------
[CreateAssetMenu(menuName = "F1/Weather System")]
public class WeatherSystem : ScriptableObject
{
    public const float  k_minWeather =  0.0f;
    public const float  k_maxWeather = 100.0f;

    public const float  k_minTemperature =  0.0f;
    public const float  k_maxTemperature = 50.0f;

    public const float  k_factorSunny         = 20.0f;
    public const float  k_factorPartlyCloudy  = 30.0f;
    public const float  k_factorCloudy        = 50.0f;
    public const float  k_factorLightRain     = 75.0f;

    //------------------------------------------------------------------------
    [Header("Weather")]
    public float MinWeatherFactor       = 0.0f;
    public float MaxWeatherFactor       = 100.0f;
    public float Frequency              = 60.0f/*secs*/;
    public float FrequencyVariation     = 0.0f;
    public float RateOfChange           = 1.0f;

    //------------------------------------------------------------------------
    [Header("Temperature")]
    public float MinTemperature = 5.0f;
    public float MaxTemperature = 35.0f;

    //------------------------------------------------------------------------
    float   m_currentTime;
    float   m_currentFrequency;
    float   m_currentFactor;

    float   m_startFactor;
    float   m_endFactor;

    //------------------------------------------------------------------------
    public void Init()
    {
        m_currentTime           = 0.0f;
        // Random.Range with floats includes both ends, so the cycle length lies within Frequency ±
        // FrequencyVariation.
        m_currentFrequency      = Random.Range(Frequency - FrequencyVariation, Frequency + FrequencyVariation);
        m_startFactor = Random.Range(MinWeatherFactor, MaxWeatherFactor);
        m_endFactor   = Random.Range(MinWeatherFactor, MaxWeatherFactor);
        m_currentFactor = m_startFactor;
    }

    //------------------------------------------------------------------------
    public void Advance(float dt)
    {
        m_currentTime += dt;
        // A dt longer than the rest of the cycle may close several cycles, each carrying the old
        // end factor over as the new start. With a 60 s cycle, 50 s elapsed and dt 25, time
        // becomes 15 into a new cycle.
        while (m_currentTime >= m_currentFrequency)
        {
            m_currentTime -= m_currentFrequency;
            m_startFactor = m_endFactor;
            m_currentFrequency = Random.Range(Frequency - FrequencyVariation, Frequency + FrequencyVariation);
            m_endFactor   = Random.Range(MinWeatherFactor, MaxWeatherFactor);
        }
        // RateOfChange scales how fast the transition runs. At 2 the factor reaches its target
        // halfway through the cycle and then holds there.
        m_currentFactor = Mathf.Lerp(m_startFactor, m_endFactor, Mathf.Clamp(m_currentTime/m_currentFrequency*RateOfChange, 0.0f, 1.0f));
    }

    //------------------------------------------------------------------------
    WeatherType GetWeatherTypeForFactor(float factor)
    {
        // Below 20 is Sunny, below 30 PartlyCloudy, below 50 Cloudy, below 75 LightRain, and
        // anything else HeavyRain. A factor of exactly 50 counts as LightRain.
        if (factor < k_factorSunny)
        {
            return WeatherType.Sunny;
        }
        if (factor < k_factorPartlyCloudy)
        {
            return WeatherType.PartlyCloudy;
        }
        if (factor < k_factorCloudy)
        {
            return WeatherType.Cloudy;
        }
        if (factor < k_factorLightRain)
        {
            return WeatherType.LightRain;
        }
        return WeatherType.HeavyRain;
    }

    //------------------------------------------------------------------------
    public float GetGloomFactor()
    {
        // With MaxWeatherFactor 100 and a factor of 25, this gives 0.75.
        return 1.0f - m_currentFactor/MaxWeatherFactor;
    }

    //------------------------------------------------------------------------
    public float PercentageChanceOfRain
    {
        get
        {
            // This is the share of the min–max range at or above 50. With min 0 and max 100 it
            // gives 50. With min 20 and max 60 it gives 100·10/40 = 25.
            return Mathf.Clamp(k_maxWeather*(MaxWeatherFactor - k_factorCloudy)/(MaxWeatherFactor - MinWeatherFactor), 0.0f, k_maxWeather);
        }
    }

    //------------------------------------------------------------------------
    public float CurrentTemperature
    {
        get
        {
            // Higher factors are colder. Take factors 0..100, temperatures 5..35 and a factor of
            // 75: the normalised value is 0.75, giving 12.5. CurrentTemperatureNormalisedToGlobal
            // turns that into 0.25 of the 0..50 range.
            return Mathf.Lerp(MinTemperature, MaxTemperature, 1.0f - CurrentWeatherFactorNormalised);
        }
    }

    //------------------------------------------------------------------------
    public float CurrentTemperatureNormalisedToGlobal
    {
        get { return Mathf.InverseLerp(k_minTemperature, k_maxTemperature, CurrentTemperature); }
    }

    //------------------------------------------------------------------------
    public float CurrentWeatherFactor
    {
        get
        {
            return m_currentFactor;
        }
    }

    //------------------------------------------------------------------------
    public float CurrentWeatherFactorNormalised
    {
        get
        {
            return Mathf.InverseLerp(MinWeatherFactor, MaxWeatherFactor, m_currentFactor);
        }
    }

    //------------------------------------------------------------------------
    public WeatherType GetWeather()
    {
        // Uses the cycle's start factor, not the interpolated current one, so the type changes
        // only when a cycle ends. GetNextWeather does the same with the end factor.
        return GetWeatherTypeForFactor(m_startFactor);
    }

    //------------------------------------------------------------------------
    public WeatherType GetNextWeather()
    {
        return GetWeatherTypeForFactor(m_endFactor);
    }

    //------------------------------------------------------------------------
    public float GetTimeToNextWeather()
    {
        // Remaining cycle time divided by RateOfChange: a 60 s cycle with 20 s elapsed and rate 2
        // gives 20.
        return (m_currentFrequency - m_currentTime)/RateOfChange;
    }

    //------------------------------------------------------------------------
    public float GetTimeToNextRain()
    {
        var currentWeather = GetWeather();
        if ((currentWeather == WeatherType.LightRain) || (currentWeather == WeatherType.HeavyRain))
        {
            return 0.0f;
        }
        var nextWeather = GetNextWeather();
        if ((nextWeather == WeatherType.LightRain) || (nextWeather == WeatherType.HeavyRain))
        {
            return (m_currentFrequency - m_currentTime)/RateOfChange;
        }
        // float.MaxValue means neither the current nor the next weather is rain.
        return float.MaxValue;
    }
}
