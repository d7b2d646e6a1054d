using UnityEngine;

/// <summary>
/// The race camera on the track (a child of RaceManager). It goes live when the start lights begin
/// and switches between following the selected car and the entire-track overview on ToggleCamera.
/// </summary>
public class CameraController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Overview camera, active only while the entire track is shown")]
    GameObject m_entireTrackCamera;

    RouterSubscription m_toggleSubscription;
    RouterSubscription m_countdownSubscription;

    /// <summary>
    /// False until the race camera starts; car markers stay hidden in the race until then.
    /// </summary>
    public bool CameraEnabled { get; private set; }
    public bool IsEntireTrackCameraActive { get; private set; }

    void OnEnable()
    {
        m_toggleSubscription = EventRouter.Global.Subscribe(ToggleCamera, F1EventCode.ToggleCamera);
        m_countdownSubscription = EventRouter.Global.Subscribe(FakeStartRace, MultiplayerEventCode.ShowRaceCountdown);
        ShowEntireTrack(false);
    }

    void OnDisable()
    {
        m_toggleSubscription.Dispose();
        m_countdownSubscription.Dispose();
    }

    /// <summary>
    /// Starts the race camera. The start lights call it; TrackTester, which skips them, calls it
    /// itself.
    /// </summary>
    public void FakeStartRace()
    {
        CameraEnabled = true;
    }

    void ToggleCamera()
    {
        ShowEntireTrack(!IsEntireTrackCameraActive);
    }

    void ShowEntireTrack(bool show)
    {
        IsEntireTrackCameraActive = show;
        if (m_entireTrackCamera != null)
            m_entireTrackCamera.SetActive(show);
    }
}
