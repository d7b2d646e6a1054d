// Stand-in for the maker's serializable enum wrappers (inspector fields holding one enum value)
// and LocalisedString.
using System;
using UnityEngine;

[Serializable]
public class LocalisationKeysClass
{
    public LocalisationKeys Value;
}

[Serializable]
public class ScreenNamesClass
{
    public ScreenNames Value;
}

[Serializable]
public class PopupNamesClass
{
    public PopupNames Value;
}

[Serializable]
public class SoundClipNamesClass
{
    public SoundClipNames Value;

    public SoundClipNamesClass()
    {
    }

    public SoundClipNamesClass(SoundClipNames value)
    {
        Value = value;
    }
}

[Serializable]
public class ButtonActionTypeClass
{
    public ButtonActionType Value;
}

[Serializable]
public class ButtonAnimationNamesClass
{
    public ButtonAnimationNames Value;

    public ButtonAnimationNamesClass()
    {
    }

    public ButtonAnimationNamesClass(ButtonAnimationNames value)
    {
        Value = value;
    }
}

[Serializable]
public class RapidActionTypeClass
{
    public RapidActionType Value;
}

/// <summary>
/// A localisation key or a literal text: Value is the key's text when such a key exists, else the
/// text itself.
/// </summary>
[Serializable]
public class LocalisedString
{
    [SerializeField]
    string m_text;

    public string Value
    {
        get { return ZalnoviaText.LocaliseIfKey(m_text); }
    }

    public static implicit operator LocalisedString(string text)
    {
        return new LocalisedString { m_text = text };
    }

    public static implicit operator string(LocalisedString localisedString)
    {
        return localisedString.Value;
    }
}
