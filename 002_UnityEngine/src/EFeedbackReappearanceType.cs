/// <summary>
/// Four byte reappearance rules, with Always at zero as the default value.
/// </summary>
public enum EFeedbackReappearanceType : byte
{
    Always,
    OnlyIfDismissed,
    OnlyIfConfirmed,
    Never
}
