using System;

/// <summary>
/// One driver radio message as set up in the Commentary inspector. Interval is the cooldown in
/// seconds before the same feedback may play again for that driver.
/// </summary>
[Serializable]
public class DriverFeedback
{
    public EFeedbackId FeedbackId;
    public string Message = "";
    public float Duration;
    public float Interval;
    public EFeedbackActionId FeedbackAction;
    public string CancelButtonText;
    public string ConfirmButtonText;
    public EFeedbackReappearanceType Reappearance;
}
