/*
 * Shows a timed driver prompt with confirm and cancel buttons. DisplayFeedback only fills in the
 * texts, and Show has to be called separately to animate the prompt in. Update counts down the
 * line's Duration and hides the prompt when it runs out. Confirm and Cancel route the line's
 * driver index and action id as accept or ignore events, then hide the prompt.
 */
using UnityEngine;

public class UIDriverFeedback : MonoBehaviour
{
    [SerializeField]
    private ZalnoviaText m_text;
    [SerializeField]
    private ZalnoviaButton m_cancelButton;
    [SerializeField]
    private ZalnoviaButton m_actionButton;
    [SerializeField]
    private UIAnimatorToggle m_animatorToggle;

    private PlayingLine m_line;

    public bool IsVisible
    {
        get
        {
            return m_animatorToggle.IsVisible;
        }
    }

    public bool HasFeedback
    {
        get { return m_line.Text != null; }
    }

    public void DisplayFeedback(PlayingLine playingLine)
    {
        m_line = playingLine;

        m_text.text = m_line.Text;
        // Passing true also searches inactive children, so the label is found even while the
        // button is hidden.
        m_cancelButton.GetComponentInChildren<ZalnoviaText>(true).text = m_line.CancelText;
        m_actionButton.GetComponentInChildren<ZalnoviaText>(true).text = m_line.ConfirmText;
    }

    public void Update()
    {
        if (HasFeedback)
        {
            // Duration is in milliseconds: a frame of 0.016 s subtracts 16. Unscaled time keeps
            // the countdown running while the game is paused.
            m_line.Duration -= Time.unscaledDeltaTime * 1000.0f;
            if (m_line.Duration <= 0.0f)
            {
                m_line = new PlayingLine();
                Hide();
            }
        }
    }

    public void Confirm()
    {
        // The event is sent before Hide, because Hide replaces m_line and the ids would be lost.
        EventRouter.Global.RouteEvent(MultiplayerEventCode.AcceptDriverFeedback, m_line.DriverIndex, m_line.ActionId);
        Hide();
    }

    public void Cancel()
    {
        EventRouter.Global.RouteEvent(MultiplayerEventCode.IgnoreDriverFeedback, m_line.DriverIndex, m_line.ActionId);
        Hide();
    }

    public void Hide()
    {
        m_animatorToggle.Hide();
        // This fresh line is what HasFeedback and Update use to tell that no prompt is pending.
        m_line = new PlayingLine();
    }

    public void Show()
    {
        m_animatorToggle.Show();
    }
}
