/*
 * Shows the current Grand Prix name in upper case and its country flag each time the overlay
 * content is refreshed.
 */
using UnityEngine;

public class UITrackInfoOverlay : ZalnoviaScreenBase
{
	[SerializeField] private ZalnoviaImage m_trackFlag;

	[SerializeField] private ZalnoviaText m_trackName;

	public override void RefreshContent(object payload)
	{
		base.RefreshContent(payload);
		
		m_trackName.text = RaceManager.TrackData.GrandPrixName.ToUpper();
		m_trackFlag.sprite = RaceManager.TrackData.CountryFlag;
	}
}
