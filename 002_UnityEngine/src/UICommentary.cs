using System.Collections;
using UnityEngine;
/// <summary>
/// This class is basically a wrapper for the Zalnovia animator toggle which is responsible for showing the commentary
/// for some amount of time
/// </summary>
public class UICommentary : MonoBehaviour {

    [SerializeField]
    private ZalnoviaText m_title;
    [SerializeField]
    private ZalnoviaText m_bodyText;
    [SerializeField]
    private UIAnimatorToggle m_animatorToggle;
	[SerializeField]
	private StringReplace[] m_replacements;
    private PlayingLine m_line;

	[System.Serializable]
	public class StringReplace
	{
		public string m_find;
		public string m_replace;
	}

    public void Display(PlayingLine comment)
    {
		Show ();
		
        m_line = comment;
        m_title.text = FormatString( comment.Title );
        m_bodyText.text = FormatString( m_line.Text );
        // The timer of an earlier comment stops, so it cannot hide this one.
        StopAllCoroutines();
        StartCoroutine( FeedbackTimer() );
    }

	private string FormatString( string text )
	{
		// Replacements run in array order, so a later rule sees the output of earlier ones.
		foreach( StringReplace replacement in m_replacements )
		{
			text = text.Replace( replacement.m_find, replacement.m_replace );
		}
		return text;
	}

    private IEnumerator FeedbackTimer()
    {
        // Uses unscaled time so the comment stays up for its full duration even when the game is
        // paused or slowed.
        for (var t = 0.0f; t < m_line.Duration; t += Time.unscaledDeltaTime)
            yield return new WaitForEndOfFrame();

        Hide();
    }
    public void Show()
    {
        m_animatorToggle.Show();
    }

    public void Hide()
    {
        m_animatorToggle.Hide();
    }
}
