/*
 * Shows one row of a scrolling live ranking: the row's index maps to race rank index+1, and
 * refresh fills the position, driver tag, tyre, pit stops and a gap label from the car at that
 * rank. Rows redraw when the scroller assigns a new index and also on every frame through Update,
 * so a row follows position changes during the race. The player's and the opponent's cars get a
 * framed profile picture in their team color, and other cars get a colored stripe instead.
 */
using System.Linq;
using UnityEngine;
using static RaceManager;

public class UILiveRankingItem : ZalnoviaScrollerItem
{
    [SerializeField] private PlayerProfile m_player;
    [SerializeField] private PlayerProfile m_rival;

    [SerializeField] private ZalnoviaText m_positionLabel;
    [SerializeField] private ZalnoviaText m_nameLabel;
    [SerializeField] private UITyreIcon m_tyreIcon;
    [SerializeField] private ZalnoviaText m_stopsLabel;
    [SerializeField] private ZalnoviaText m_timeLabel;

    [SerializeField] private ZalnoviaImage m_teamStripe;
    [SerializeField] private ZalnoviaImage m_teamImageFrame;
    [SerializeField] private ZalnoviaImage m_teamImage;
    [SerializeField] private GameObject m_playerIndicator;
    [SerializeField] private GameObject m_rivalIndicator;

    /// <summary>
    /// Runs refresh every frame with the current Index, so the labels update even while the row's
    /// index stays the same.
    /// </summary>
    private void Update()
    {
        refresh(Index);
    }

    protected override void OnIndexChanged(int index)
    {
        base.OnIndexChanged(index);
        refresh(index);
    }

    public void refresh(int index)
    {
        // Index is zero-based and ranks start at 1, so index 0 shows rank 1.
        int rank = index + 1;
        AICar entry = GetCarAtRaceRank(rank);

        // Gaps are measured against the car ranked first in qualifying order during qualifying,
        // and in race order otherwise.
        AICar _leadCar = null;
        if (GetRaceMode() == F1RaceMode.Qualifying)
            _leadCar = GetCarAtQualifyingRank(1);
        else
            _leadCar = GetCarAtRaceRank(1);

        m_positionLabel.text = rank.ToString();
        // Reset to white on each refresh because the row is reused; only non-player rows recolor
        // the stripe below.
        m_teamStripe.color = Color.white;

        // A rank with no car shows dashes and hides the tyre icon, picture frame and both
        // indicators.
        if (entry == null)
        {
            m_nameLabel.text = "-";
            m_tyreIcon.gameObject.SetActive(false);
            m_stopsLabel.text = "-";
            m_timeLabel.text = "-";

            m_teamImage.transform.parent.gameObject.SetActive(false);
            m_playerIndicator.SetActive(false);
            m_rivalIndicator.SetActive(false);
        }
        else
        {
            bool isPlayerOrRival = entry.Team == Team.Player || entry.Team == Team.Opponent;

            m_nameLabel.text = entry.DriverData.Tagname;
            m_teamStripe.gameObject.SetActive(!isPlayerOrRival);
            m_teamImage.transform.parent.gameObject.SetActive(isPlayerOrRival);

            m_tyreIcon.TyreType = entry.CurrentTyres;
            m_tyreIcon.TyreWear = entry.TyreCondition;
            m_stopsLabel.text = entry.NumberOfPitStops.ToString();
            m_tyreIcon.gameObject.SetActive(true);

            if (isPlayerOrRival)
            {
                m_teamImage.sprite = (entry.Team == Team.Player) ? m_player.Current.m_profilePic : m_rival.Current.m_profilePic;
                m_teamImageFrame.color = Palette.Instance.TeamColors[(int)entry.Team];
            }
            else
            {
                m_teamStripe.color = Palette.Instance.TeamColors[(int)entry.Team];
            }

            m_playerIndicator.SetActive(entry.Team == Team.Player);
            m_rivalIndicator.SetActive(entry.Team == Team.Opponent);

            // sectorIndex > 0 needs at least two recorded sector times; with fewer, the time label
            // keeps whatever text it had.
            var sectorIndex = entry.NumSectorTimes - 1;
            if (sectorIndex > 0)
            {
                // Gap to the reference car at the same sector, clamped at zero: 31.250 against
                // 30.000 gives "+1.250". With no reference car the raw sector time is shown.
                var diff = Mathf.Max(0f, entry.GetSectorTime(sectorIndex) - (_leadCar ? _leadCar.GetSectorTime(sectorIndex) : 0f));
                string output = "+" + diff.ToString("0.000");

                // Checked in order: retired wins over pit lane, and the reference car itself, or
                // any car when there is none, shows its CurrentLap value instead of a gap.
                if (entry.HasRetired)
                    output = "RET";
                else if (entry.InPitLane && GetRaceMode() == F1RaceMode.RealTime)
                    output = "PIT";
                else if (_leadCar == null || entry.CarIndex == _leadCar.CarIndex)
                    output = entry.CurrentLap.ToString("0.000");

                m_timeLabel.text = output;
            }
        }


    }
}
