/*
 * Each physics step this keeps a UI element over one race car, chosen by carIndex. It hides the
 * element when no car is bound, and sets the animator's "Active" bool while the car drives in
 * attack style. When the race camera is enabled, it moves the element to the screen point one unit
 * above the car, shifted by a pixel offset.
 */
using UnityEngine;

/// <summary>
/// Keeps a UI element positioned over a car on screen and animates it while the car is attacking.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Animator))]
public class UICarFollower : MonoBehaviour
{
	public int carIndex;

	[SerializeField]
	private AICar m_carToFollow;
	private RectTransform m_driverInfo;
	private Animator m_animator;
	public Vector2 offset;

	private void Awake ()
	{
		m_driverInfo = GetComponent<RectTransform>();
		m_animator = GetComponent<Animator> ();
	}

    private void OnEnable()
    {
		// The car is looked up again on every enable, so a re-enabled follower picks up whichever
		// car the race manager holds at that index now.
		m_carToFollow = RaceManager.GetCar (carIndex);
    }

	void FixedUpdate ()
	{
		if (m_carToFollow == null)
		{
			m_driverInfo.gameObject.SetActive(false);
			return;
		}

		m_animator.SetBool( "Active", m_carToFollow.CurrentDrivingStyle == EDrivingStyle.Attack );

		if (!RaceManager.CameraController.CameraEnabled)
			return;

		var carPos = Camera.main.WorldToScreenPoint( m_carToFollow.transform.position + Vector3.up);
		// The screen z from WorldToScreenPoint is depth from the camera; zeroing it keeps the
		// element flat on the canvas.
		carPos.z = 0;
		carPos.x += offset.x;
		carPos.y += offset.y;
		m_driverInfo.position = carPos;
	}
}
