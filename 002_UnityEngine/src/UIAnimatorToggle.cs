using UnityEngine;

/// <summary>
/// Shows and hides UI by toggling a bool parameter on its Animator.
/// </summary>
public class UIAnimatorToggle : MonoBehaviour
{
    private Animator m_animator;

    [SerializeField] private string m_animatorParameter = "On";

    #region Properties
    /// <summary>
    /// Is the text panel visible currently?
    /// </summary>
    public bool IsVisible { get; protected set; }

    /// <summary>
    /// The Animator is fetched lazily so Show or Hide can be called before this component's Awake.
    /// </summary>
    private Animator Animator
    {
        get
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// Toggle the visible state of the animator.
    /// </summary>
    public void Toggle()
    {
        if (IsVisible)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// Sets the active state of the UI.
    /// </summary>
    /// <param name="isActive">True = enabled, shown, on. False = disabled, hidden, off</param>
    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Show the animator.
    /// </summary>
    public void Show()
    {
        if (IsVisible == false)
        {
            // The animator parameter is only set when it can take it; IsVisible still changes so
            // Toggle stays consistent with what was asked.
            if (Animator != null && Animator.isActiveAndEnabled)
            {
                Animator.SetBool(m_animatorParameter, true);
            }

            IsVisible = true;
        }
    }

    /// <summary>
    /// Hide the animator.
    /// </summary>
    public void Hide()
    {
        // Hide does nothing when already hidden, so repeated calls never retrigger the animation.
        if (IsVisible == true)
        {
            if (Animator != null && Animator.isActiveAndEnabled)
            {
                Animator.SetBool(m_animatorParameter, false);
            }

            IsVisible = false;
        }
    }
    #endregion
}
