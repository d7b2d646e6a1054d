/*
 * Turns a child ZalnoviaButton into a popup trigger. On Start it switches the button to a custom
 * action and hooks its click. A click opens a yes/no popup using m_popup and forwards the answer
 * to the matching inspector-set UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIPopupButton : MonoBehaviour
{
    [SerializeField]
    private UIPopupSettings m_popup;

    [Header("Custom YES Action")]
    [SerializeField]
    UnityEvent CustomYesAction = new UnityEvent();

    [Header("Custom NO Action")]
    [SerializeField]
    UnityEvent CustomNoAction = new UnityEvent();


    private void Start()
    {
		var button = GetComponentInChildren<ZalnoviaButton>();
		if (button != null)
		{
			button.ActionType = ButtonActionType.Custom;
			button.onClick.AddListener(OnClickButton);
		}
        else
        {
            // The gameObject context makes the log entry point at the misconfigured object.
            // ShowPopup can still be called directly.
            Debug.LogError("No button to attach popup to!", gameObject);
        }
    }


	private void OnClickButton()
	{
		ShowPopup();
	}

	public void ShowPopup()
	{
		UIYesNoPopup.Show(m_popup,
			 () => CustomYesAction.Invoke(),
			 () => CustomNoAction.Invoke()
		 );
	}
}
