/// <summary>
/// None is -1, so PlayOneShotSound is 0.
/// </summary>
public enum ZalnoviaAudioEventCode
{
    None = -1,
    PlayOneShotSound
}
