/*
 * Fills one player driver's qualifying card from an AICar. It shows the driver's identity from the
 * team loadout, the best lap, current tyres, fuel and tyre condition, the run rows and the rank.
 * Show hides the card for a null car, then calls each setter in turn. Optional widgets are skipped
 * when unassigned, using Unity's object truth test. Run rows are reset first, then only the car's
 * qualifying runs are filled, with gaps measured against the car at qualifying rank 1.
 */
using ExtensionMethods;
using ScriptableObjectArchitecture;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIQualifyingDriver : MonoBehaviour
{
    /// <summary>
    /// 0 selects the team's Driver1 and any other value selects Driver2. The same index is passed
    /// to GetCarPowerUIStrings.
    /// </summary>
    [Header("Driver")]
    public int m_driverIndex;

    [SerializeField]
    private ZalnoviaText m_name;

    [SerializeField]
    private ZalnoviaImage m_photo;

    [SerializeField]
    private ZalnoviaImage m_rarity;

    [SerializeField]
    private ZalnoviaText m_level;

    [Header("Tyres")]
    [SerializeField]
    private UITyreIcon m_tyreIcon;

    [SerializeField]
    private ZalnoviaImage m_tyreRarity;

    [SerializeField]
    private ZalnoviaImage m_tyreImage;

    [Header("Results")]
    [SerializeField]
    private ZalnoviaText m_positionNumber;

    [SerializeField]
    private ZalnoviaText m_positionOrdinal;

    [SerializeField]
    private ZalnoviaText m_bestTime;

    [SerializeField]
    private ZalnoviaText m_tyres;

    [SerializeField]
    private ZalnoviaText m_fuel;

	/// <summary>
	/// Rows past the car's run count keep the "-" placeholders from ResetRuns. A row whose Laps
	/// text is unassigned is skipped by both the reset and the fill.
	/// </summary>
	[SerializeField]
	private UIQualifyingRun[] m_runs = new UIQualifyingRun[5];

	public void Show(AICar car)
    {
        if (car == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        var team = SeriesList.Instance.GetTeamLoadout(car.Team);
        var driver = (m_driverIndex == 0) ? team.Driver1 : team.Driver2;
        SetDriver(driver);

        SetLapTime(car.BestQualifyingLapTime, car.NumQualifyingRuns);
        SetTyres(car.CurrentTyres);
        SetCarInfo(car);
        SetRuns(car);
        SetRank(car);
    }

    private void SetCarInfo(AICar car)
    {
        if (m_fuel)
        {
            // Fuel is scaled from a fraction: 0.734 becomes 73.4, rounds to 73 and shows "Fuel:
            // 73%".
            m_fuel.text = "Fuel: " + Mathf.RoundToInt(car.Fuel * 100).ToString() + "%";
        }

        if (m_tyres)
        {
            m_tyres.text = "Tires: " + Mathf.RoundToInt(car.TyreCondition * 100).ToString() + "%";
        }
    }

    private void SetRuns(AICar car)
    {
        var team = SeriesList.Instance.GetTeamLoadout(car.Team);

		var firstQualifyingCar = RaceManager.GetCarAtQualifyingRank(1);

        ResetRuns();

        // Bounded by both the car's run count and the row count, so a sixth run is not shown with
        // five rows. Run 0 is labelled "1".
        for (int runIndex = 0; runIndex < car.NumQualifyingRuns && runIndex < m_runs.Length; ++runIndex)
        {
			if (m_runs[runIndex].Laps == null) {
				continue;
            }
            var run = car.GetQualifyingRun(runIndex);

			var runUI = m_runs[runIndex];
			runUI.Laps.text = (runIndex + 1).ToString();
			runUI.Tyres.TyreType = run.Tyres;
            string aero, gears, aeroDrs, gearsDrs;
            // The Aero widget gets the aero/gears pair and the Gears widget gets the DRS pair,
            // both from the out strings.
            UISendDriverOutScreen.GetCarPowerUIStrings(team, m_driverIndex, run.Aero, run.Gears, out aero, out gears, out aeroDrs, out gearsDrs);
			runUI.Aero.text = string.Format("{0}/{1}", aero, gears);
            runUI.Gears.text = string.Format("{0}/{1}", aeroDrs, gearsDrs);

            string gap;
            // The leader, or any car when no lead time exists, shows this run's lap time instead of
            // a gap.
            gap = run.Time.ToString("0.000");
            if(car.QualifyingRank != 1 && firstQualifyingCar != null && firstQualifyingCar.LastLapTime > 0)
            {
                // Example: a run of 81.250 against a leader's best lap of 80.900 shows "+0.350".
                float differnce = (run.Time - firstQualifyingCar.BestLapTime);
                gap = "+" + (differnce).ToString("0.000");
            }

            runUI.Gap.text = gap;
		}
    }


	/// <summary>
	/// Puts every row back to placeholders and no tyre, so a car with fewer runs than last time
	/// leaves no stale rows.
	/// </summary>
	void ResetRuns()
	{
        foreach (var run in m_runs)
        {
            if (run.Laps == null)
            {
                continue;
            }
            run.Laps.text = "-";
            run.Tyres.TyreType = ETyreType.None;
            run.Aero.text = "-";
            run.Gears.text = "-";
            run.Gap.text = "-";
		}
	}

    private void SetDriver(DriversData driver)
    {
        if (m_name)
        {
            m_name.text = driver.Name;
        }

        if (m_rarity)
        {
            m_rarity.color = Palette.Instance.CardRarity(driver.RARITY);
        }

        if (m_photo)
        {
            // Resources.Load returns null when nothing is found at driver.Icon, which leaves the
            // photo blank.
            m_photo.sprite = Resources.Load<Sprite>(driver.Icon);
        }

        if (m_level)
        {
            m_level.text = string.Format("LVL {0}", driver.Level);
        }
    }

    private void SetTyres(ETyreType currentTyres)
    {
        if (m_tyreIcon)
        {
            m_tyreIcon.TyreType = currentTyres;
        }

        if (m_tyreRarity)
        {
            m_tyreRarity.color = Palette.Instance.TyreColor(currentTyres);
        }

        if (m_tyreImage)
        {
            m_tyreImage.sprite = Palette.Instance.TyreSprite(currentTyres);
        }
    }

    private void SetLapTime(float time, int runs)
    {
        // The float is converted through decimal, which keeps about seven significant digits. So
        // 83.456 becomes exactly 83.456 seconds and shows "01:23.456", rather than a double
        // slightly below it that could show 455 ms.
        var span = TimeSpan.FromSeconds((double)(decimal)time);
        if (m_bestTime)
        {
            // With no runs the placeholder is shown, whatever the stored best time.
            if (runs > 0)
            {
                m_bestTime.text = string.Format("{0:D2}:{1:D2}.{2:D3}", span.Minutes, span.Seconds, span.Milliseconds);
            }
            else
            {
                m_bestTime.text = "-:--.---";
            }
        }
    }

    private void SetRank(AICar car)
    {
        // m_positionNumber is used without a check, so unlike the other fields it must be
        // assigned. A car that did not qualify shows "--" and no ordinal.
        if (car.DidQualify)
        {
           // Race rank is used while the race runs; in qualifying, or with no mode set, the qualifying
           // rank is used.
           int driverRank = RaceManager.GetRaceMode() == RaceManager.F1RaceMode.RealTime
                ?
                car.RaceRank
                :
                car.QualifyingRank
                ;
            m_positionNumber.text = driverRank.ToString();

            if (m_positionOrdinal)
            {
                m_positionOrdinal.text = driverRank.OrdinalSuffix();
            }
        }
        else
        {
            m_positionNumber.text = "--";

            if (m_positionOrdinal)
            {
                m_positionOrdinal.text = string.Empty;
            }
        }
    }
}
