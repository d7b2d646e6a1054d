/*
 * Fills a fixed three-row ranking around the local player's car each time the race-update hook
 * calls refresh. It picks three consecutive ranks centred on the player, shifted at the top and
 * bottom ends, then fills each row's position, name, background, gap, pit stops and tyre in the
 * same way as the scrolling ranking rows.
 */
using UnityEngine;
using static RaceManager;

public class UILiveRankings : UpdateDuringRace
{
    [SerializeField] private ZalnoviaText[] m_positionLabel;
    [SerializeField] private ZalnoviaText[] m_nameLabel;
    [SerializeField] private UITyreIcon[] m_tyreIcons;
    [SerializeField] private ZalnoviaText[] m_timeLabel;
    [SerializeField] private ZalnoviaText[] m_stopsLabel;
    [SerializeField] private ZalnoviaImage[] m_rowbgd;
    [SerializeField] private Color[] m_colors;

    protected override void refresh()
    {
        var player = GetLocalPlayerCar(SelectedDriver);
        var lead = GetCarAtRaceRank(1);

        // count is one less than Track.NumCars; when the player's rank equals it, the window ends
        // at count.
        int count = RaceManager.Track.NumCars - 1;
        int[] displayRank;
        // Rank 1 gives 1,2,3; rank 5 with count 10 gives 4,5,6; rank 10 gives 8,9,10.
        if (player.RaceRank == 1)
            displayRank = new int[] { 1, 2, 3 };
        else if (player.RaceRank == count)
            displayRank = new int[] { count-2, count-1, count };
        else
            displayRank = new int[] { player.RaceRank - 1, player.RaceRank, player.RaceRank + 1 };

        for(int i = 0; i < 3; ++i)
        {
            m_positionLabel[i].text = displayRank[i].ToString();
            var entry = GetCarAtRaceRank(displayRank[i]);

            if (entry != null)
            {
                m_nameLabel[i].text = entry.DriverData.Tagname;
                // m_colors[1] marks the player's own row and m_colors[0] every other row.
                m_rowbgd[i].color = (entry.CarIndex != player.CarIndex) ? m_colors[0] : m_colors[1];

                // Gap, pit stops and tyre only update in this branch, so they keep their previous
                // values until the car has two sector times.
                var sectorIndex = entry.NumSectorTimes - 1;
                if (sectorIndex > 0)
                {
                    var diff = Mathf.Max(0f, entry.GetSectorTime(sectorIndex) - (lead ? lead.GetSectorTime(sectorIndex) : 0f));
                    string output = "+" + diff.ToString("0.000");

                    if (entry.HasRetired)
                        output = "RET";
                    else if(entry.InPitLane && GetRaceMode() == F1RaceMode.RealTime)
                        output = "PIT";
                    else if(lead == null || entry.CarIndex == lead.CarIndex)
                        output = entry.CurrentLap.ToString("0.000");

                    m_timeLabel[i].text = output;

                    m_stopsLabel[i].text = entry.NumberOfPitStops.ToString();
                    m_tyreIcons[i].TyreType = entry.CurrentTyres;
                    m_tyreIcons[i].TyreWear = entry.TyreCondition;
                }
            }
        }
    }
}
