/// <summary>
/// Sound clip identifiers: None at zero and DefaultButtonPress at one.
/// </summary>
public enum SoundClipNames
{
    None,
    DefaultButtonPress
}
