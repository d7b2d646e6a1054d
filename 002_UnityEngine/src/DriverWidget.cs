/*
 * Shows one team driver's race state: rank, name, icon, tyre and fuel bars, pit-stop marker and
 * retirement reason. refresh looks up the car for m_driverID, fills these fields, then passes tyre
 * condition and fuel through UpdateBar and the car through DisplayStatus, which sets this widget's
 * own Animator bools. Update toggles the highlight separately from refresh. When no car is found
 * for the ID, refresh leaves every field unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ExtensionMethods;

/* UI STRUCTURE
 * There is 1 driver widget for each driver on the team (2 total)
 * The widget position and direction is driven by the animator 
 * which also is used to indicate the various status of the driver
 * and car
 */

[RequireComponent(typeof(Animator))]
public class DriverWidget : UpdateDuringRace
{
    /// <summary>
    /// Bars at or below this fraction (30%) switch their warning animator to "On".
    /// </summary>
    public const float kMeterWarningValue = 0.3f;

    [Header("Driver Info")]
    // The driver ID [0-1]
    public int m_driverID;

    // The position within the race
    [SerializeField] ZalnoviaText m_ranking;
    [SerializeField] ZalnoviaText m_driverName;
    [SerializeField] ZalnoviaImage m_driverIcon;
    [SerializeField] GameObject m_highlight;

    [Header("Tyres")]
    [SerializeField] Animator m_tyresWarningAnimator;
    [SerializeField] ZalnoviaTextPro m_tyreRemaining;
    [SerializeField] ZalnoviaImage m_tyreFillBar;
    [SerializeField] UITyreIcon m_tyreIcon;
    [SerializeField] ZalnoviaImage m_tyreFillBarEnd;

    [Header("Fuel")]
    [SerializeField] Animator m_fuelWarningAnimator;
    [SerializeField] ZalnoviaTextPro m_fuelRemaining;
    [SerializeField] ZalnoviaImage m_fuelFillBar;

    [Header("Pit Stop")]
    [SerializeField] ZalnoviaImage m_pitStopIndicator;
    [SerializeField] Color[] m_pitStopColors;
    [SerializeField] string m_remainingFormat = "{0}%";

    [Header("Race State Indicators")]
    [SerializeField] ZalnoviaText m_retiredText;
    [SerializeField] LocalisationKeysClass m_retiredOutOfFuel;
    [SerializeField] LocalisationKeysClass m_retiredCrashed;

    private Animator m_animator;

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
    }


    // Update is called once per frame
    void Update()
    {
        // Only the widget whose ID matches the selected driver shows its highlight.
        m_highlight.SetActive(m_driverID == RaceManager.SelectedDriver);
    }

    protected override void refresh()
    {
        // Get our relevant AI car from the AI cars array
        AICar myCar = RaceManager.GetLocalPlayerCar(m_driverID);


        if (myCar)
        {
            TeamLoadout loadout = SeriesList.Instance.GetTeamLoadout(myCar.Team);
            // ID 0 maps to Driver1; any other value, including out-of-range ones, maps to Driver2.
            DriversData driver = (m_driverID == 0) ? loadout.Driver1 : loadout.Driver2;

            // Parse the required info for the UI
            m_ranking.text = myCar.RaceRank.ToOrdinal();
            m_driverName.text = driver.Name;
            m_driverIcon.sprite = Resources.Load<Sprite>(driver.Icon);


            Color tyreColor = Palette.Instance.TyreColor(myCar.CurrentTyres);
            m_tyreIcon.TyreType = myCar.CurrentTyres;
            m_tyreFillBar.color = tyreColor;
            m_tyreFillBarEnd.color = tyreColor;

            m_pitStopIndicator.gameObject.SetActive(myCar.DoPitStop || myCar.InPitLane);
            // Index 0 colours a car already in the pit lane, and index 1 a car that only has a
            // stop requested, so the array needs at least two entries.
            m_pitStopIndicator.color = myCar.InPitLane ? m_pitStopColors[0] : m_pitStopColors[1];

            UpdateBar(m_tyreFillBar, m_tyreRemaining, m_tyresWarningAnimator, myCar.TyreCondition);
            UpdateBar(m_fuelFillBar, m_fuelRemaining, m_fuelWarningAnimator, myCar.Fuel);

            DisplayStatus(myCar);
        }
    }

    void UpdateBar(ZalnoviaImage bar, ZalnoviaTextPro text, Animator warningAnimator, float value)
    {
        bar.fillAmount = value;
        // The value is a fraction, so 0.457 becomes 45 after truncation and shows as "45%" with
        // the default format.
        text.text = string.Format(m_remainingFormat, (int)(value * 100));
        // Disabled warning animators are skipped, so their bool keeps its last value.
        if (warningAnimator.isActiveAndEnabled)
        {
            warningAnimator.SetBool("On", value <= kMeterWarningValue);
        }
    }

    void DisplayStatus(AICar car)
    {
        m_animator.SetBool("finished", car.HasFinishedRace());
        m_animator.SetBool("retired", car.HasRetired);
        if (car.HasRetired)
        {
            // Retirement with no fuel left is reported as out of fuel, and any other retirement as
            // a crash; the text is not touched while the car is still racing.
            if (car.Fuel <= 0)
            {
                m_retiredText.text = ZalnoviaCore.Localise(m_retiredOutOfFuel.Value);
            }
            else
            {
                m_retiredText.text = ZalnoviaCore.Localise(m_retiredCrashed.Value);
            }
        }

    }
}
