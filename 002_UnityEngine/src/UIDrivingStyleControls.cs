/*
 * Ties three toggles to one driver's driving style. Switching a toggle on routes a SetDrivingStyle
 * event with the driver index and style, and may advance the tutorial. Each frame it reads the
 * car's style from RaceManager, fires an animator trigger when that style changes, and locks the
 * overtake toggle during a safety car.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ToggleGroup))]
public class UIDrivingStyleControls : MonoBehaviour
{
    [SerializeField] private int m_driverIndex;
    [SerializeField] private ZalnoviaToggle m_conserve;
    [SerializeField] private ZalnoviaToggle m_neutral;
    [SerializeField] private ZalnoviaToggle m_overtake;

    private Animator m_animator;
    private EDrivingStyle m_currentDrivingStyle;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start()
    {
        // Only the isOn true callback acts; when a ToggleGroup switches, the previous toggle also
        // reports false, and UpdateDrivingStyle ignores that.
        m_conserve.onValueChanged.AddListener((isOn) => {

            UpdateDrivingStyle(EDrivingStyle.Conserve, isOn);
        });

        m_neutral.onValueChanged.AddListener((isOn) => {

            UpdateDrivingStyle(EDrivingStyle.Neutral, isOn);
        });

        m_overtake.onValueChanged.AddListener((isOn) => {

            UpdateDrivingStyle(EDrivingStyle.Attack, isOn);
        });
    }

    // Update is called once per frame
    void Update()
    {
        bool safetyCarIsAllowed = !RaceManager.IsSafetyCarActive;

        // update our toggles
        UpdateToggles();

        // check if we should toggle the overtake mode
        if (m_overtake.interactable != safetyCarIsAllowed)
        {
            m_overtake.interactable = safetyCarIsAllowed;

            m_animator.SetBool("SafetyCar", !safetyCarIsAllowed);
        }
    }

    private void UpdateToggles()
    {
        //get the local player car
        var localPlayerCar = RaceManager.GetLocalPlayerCar(m_driverIndex);
        // With no car for this driver index, the cached style and animations stay as they were.
        if (localPlayerCar == null)
            return;

        //check if the driving style has change
        var drivingStyle = localPlayerCar.CurrentDrivingStyle;
        // The cached style starts at the enum's default value, so a car already in that style
        // fires no trigger at first.
        if (drivingStyle != m_currentDrivingStyle)
        {
            m_currentDrivingStyle = drivingStyle;

            //play correct animation
            if (m_currentDrivingStyle == EDrivingStyle.Attack)
                m_animator.SetTrigger("High");
            else if (m_currentDrivingStyle == EDrivingStyle.Neutral)
                m_animator.SetTrigger("Normal");
            else if (m_currentDrivingStyle == EDrivingStyle.Conserve)
                m_animator.SetTrigger("Low");
        }
    }

    private void UpdateDrivingStyle(EDrivingStyle style, bool isOn)
    {
        if (isOn)
        {
            //route event
            EventRouter.Global.RouteEvent(MultiplayerEventCode.SetDrivingStyle, new object[] { m_driverIndex, style });

            //advance the FTUE progress
            if (FTUEConfiguration.CurrentFTUEStep() == FTUEStep.Race_SpeedControls)
            {
                // This only advances while the tutorial is on the speed-controls step.
                FTUEConfiguration.Next();
            }
        }
    }
}
