/*
 * Runs the tutorial intro dialog and collects the player's name. On transition in, it hides the
 * skip button, remembers the dialog's position, hooks the name field's end-edit listener and hides
 * the field. The listener is removed on transition out. Next forwards taps to the dialog. When the
 * dialog reaches the name step, the field appears and takes focus, and the dialog moves to an
 * anchor. After that, taps are ignored until a non-empty name is saved, which advances the dialog
 * and puts it back.
 */
using UnityEngine;

public class UIFTUEIntroScreen : ZalnoviaScreenBase
{
    [UnityEngine.SerializeField]
    [UnityEngine.Header("FTUE Intro Screen")]
    private GameObject m_skipButton;
    [SerializeField]
    private FTUESpawner m_ftueSpawner;
    [SerializeField]
    private ZalnoviaInputField m_nameInputField;
    [SerializeField]
    private Transform m_ftueAnchorWhenNameInput;

    private Vector3 defaultFTUEPosition;

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        m_skipButton.SetActive(false);
        // Captured before any move to the name anchor, so the dialog can return here after the
        // name is entered.
        defaultFTUEPosition = m_ftueSpawner.transform.position;
        m_nameInputField.onEndEdit.AddListener(onEditNameEnd);
        m_nameInputField.gameObject.SetActive(false);
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();

        m_nameInputField.onEndEdit.RemoveListener(onEditNameEnd);
    }

    /// <summary>
    /// The dialog's shown-line count at which the name must be entered, that is, after its second
    /// line.
    /// </summary>
    private const int kFTUENameInputStep = 2;

    private void onEditNameEnd(string inputName)
    {
        // An empty submission leaves the field open and the dialog waiting.
        if(!string.IsNullOrEmpty(inputName))
        {
           ZalnoviaSaveManager<Save>.Current.m_playerName = inputName;
           SaveManager.Save();
           m_ftueSpawner.FTUEDialog.Next();
           // A name sent while the line is still typing only finishes the line, so the dialog is
           // moved on once more.
           if (m_ftueSpawner.FTUEDialog.CurrentIndex == kFTUENameInputStep) m_ftueSpawner.FTUEDialog.Next();
           m_nameInputField.gameObject.SetActive(false);
           this.m_ftueSpawner.FTUEDialog.transform.position = defaultFTUEPosition;
        }
    }

    public void Next()
    {
        // Taps are ignored here, so entering a name is the only way past this line.
        if(m_ftueSpawner.FTUEDialog.CurrentIndex == kFTUENameInputStep)
        {
            return;
        }

        m_ftueSpawner.FTUEDialog.Next();

        var isName = m_ftueSpawner.FTUEDialog.CurrentIndex == kFTUENameInputStep;

        if(isName)
        {
            m_nameInputField.gameObject.SetActive(true);
            m_nameInputField.Select();
            m_ftueSpawner.FTUEDialog.transform.position = this.m_ftueAnchorWhenNameInput.position;
        }
    }
}
