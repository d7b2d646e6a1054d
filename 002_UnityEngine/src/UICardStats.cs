/*
 * Drives the UICardStat children of this object by index, giving each row a localised name and
 * either plain values or a comparison, and hides rows a stat set does not use. The generic Show
 * picks a driver or car layout from the type argument. Drivers use rows 0 to 4 on a 0 to 100 scale
 * and hide rows 5 to 7. Car components use rows 0 to 7 on a 0 to 300 scale.
 */
using UnityEngine;

public class UICardStats : MonoBehaviour
{
	private UICardStat[] m_stats;

	private void Awake() {
		// Inactive children are included so hidden rows can be found and shown again; hierarchy
		// order sets each row's index.
		m_stats = GetComponentsInChildren<UICardStat>(true);
	}

	public void Show(int index, LocalisationKeys attributeKey) {
		if(index >= m_stats.Length) {
			Debug.LogError("[UICardSlots] - Index '" + index + " is out of bounds.");
			return;
		}

		// This overload only sets the name and activates the row; the bar values stay as they
		// were.
		m_stats[index].Name = ZalnoviaText.Localise(attributeKey);
		if(!m_stats[index].isActiveAndEnabled) {
			m_stats[index].gameObject.SetActive(true);
		}
	}

	public void Show(int index, LocalisationKeys attributeKey, int maxValue, int equippedValue, int? comparisonValue) {
		if(index >= m_stats.Length) {
			Debug.LogError("[UICardSlots] - Index '" + index + " is out of bounds.");
			return;
		}

		// The row's Compare receives equippedValue as its selected value, so the delta shown is
		// equippedValue minus comparisonValue: 60 against 45 reads +15.
		if(comparisonValue == null) {
			m_stats[index].ShowEquipped(maxValue, equippedValue, equippedValue);
		} else {
			m_stats[index].Compare(maxValue, equippedValue, comparisonValue.Value);
		}

		Show(index, attributeKey);
	}

	public void Hide(int index) {
		if(index >= m_stats.Length) {
			Debug.LogError("[UICardSlots] - Index '" + index + " is out of bounds.");
			return;
		}
		if(m_stats[index].isActiveAndEnabled) {
			m_stats[index].gameObject.SetActive(false);
		}
	}

	public void Show<T>(T equipped, T comparison = null) where T : class {
		// Dispatch is on the exact type argument; any other T leaves every row untouched.
		if(typeof(T) == typeof(DriversData)) {
			DriversData equippedDriver = equipped as DriversData;
			DriversData compareDriver = comparison as DriversData;
			// With no comparison, driver is the equipped one, so each row compares a value with
			// itself and shows no delta; the ints always arrive as non-null int?, so these calls
			// never take the ShowEquipped path.
			DriversData driver = compareDriver == null ? equippedDriver : compareDriver;
			if(equippedDriver != null) {
				Show(0, LocalisationKeys.CARD_STAT_BRAKING, 100, equippedDriver.Braking, driver.Braking);
				Show(1, LocalisationKeys.CARD_STAT_CORNERING, 100, equippedDriver.Cornering, driver.Cornering);
				Show(2, LocalisationKeys.CARD_STAT_OVERTAKING, 100, equippedDriver.Overtaking, driver.Overtaking);
				Show(3, LocalisationKeys.CARD_STAT_BLOCKING, 100, equippedDriver.Blocking, driver.Blocking);
				Show(4, LocalisationKeys.CARD_STAT_SMOOTHNESS, 100, equippedDriver.Smoothness, driver.Smoothness);
			} else {
				// With no equipped driver only names are shown, and the bars keep their previous
				// values.
				Show(0, LocalisationKeys.CARD_STAT_BRAKING);
				Show(1, LocalisationKeys.CARD_STAT_CORNERING);
				Show(2, LocalisationKeys.CARD_STAT_OVERTAKING);
				Show(3, LocalisationKeys.CARD_STAT_BLOCKING);
				Show(4, LocalisationKeys.CARD_STAT_SMOOTHNESS);
			}
			// Drivers have five stats, so rows 5 to 7 are hidden; the car branch shows all eight
			// rows and hides none.
			Hide(5);
			Hide(6);
			Hide(7);
		} else if(typeof(T) == typeof(CarComponent)) {
			CarComponent equippedCar = equipped as CarComponent;
			CarComponent compareCar = comparison as CarComponent;
			CarComponent car = compareCar == null ? equippedCar : compareCar;
			if(equipped != null) {
				Show(0, LocalisationKeys.CAR_STAT_TOP_SPEED, 300, equippedCar.Topspeed, car.Topspeed);
				Show(1, LocalisationKeys.CAR_STAT_ACCELERATION, 300, equippedCar.Acceleration, car.Acceleration);
				Show(2, LocalisationKeys.CAR_STAT_DECELERATION, 300, equippedCar.Deceleration, car.Deceleration);
				Show(3, LocalisationKeys.CAR_STAT_LOW_SPEED_CORNERS, 300, equippedCar.Lowspeedcorners, car.Lowspeedcorners);
				Show(4, LocalisationKeys.CAR_STAT_MEDIUM_SPEED_CORNERS, 300, equippedCar.Medspeedcorners, car.Medspeedcorners);
				Show(5, LocalisationKeys.CAR_STAT_HIGH_SPEED_CORNERS, 300, equippedCar.Highspeedcorners, car.Highspeedcorners);
				Show(6, LocalisationKeys.CAR_STAT_FUEL_EFFICIENCY, 300, equippedCar.Fuelefficiency, car.Fuelefficiency);
				Show(7, LocalisationKeys.CAR_STAT_RELIABILITY, 300, equippedCar.Reliability, car.Reliability);
			} else {
				Show(0, LocalisationKeys.CAR_STAT_TOP_SPEED);
				Show(1, LocalisationKeys.CAR_STAT_ACCELERATION);
				Show(2, LocalisationKeys.CAR_STAT_DECELERATION);
				Show(3, LocalisationKeys.CAR_STAT_LOW_SPEED_CORNERS);
				Show(4, LocalisationKeys.CAR_STAT_MEDIUM_SPEED_CORNERS);
				Show(5, LocalisationKeys.CAR_STAT_HIGH_SPEED_CORNERS);
				Show(6, LocalisationKeys.CAR_STAT_FUEL_EFFICIENCY);
				Show(7, LocalisationKeys.CAR_STAT_RELIABILITY);
			}
		}
	}
}
