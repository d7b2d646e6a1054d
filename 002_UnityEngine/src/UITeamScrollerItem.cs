/*
 * Fills one standings row. The row's zero-based index becomes a one-based rank, and the team at
 * that rank on the current track supplies the colour, name and points. Rows refresh both when the
 * scroller assigns a new index and on every frame, so scores stay current while the list is
 * visible.
 */
using UnityEngine;

public class UITeamScrollerItem : ZalnoviaScrollerItem
{
	[SerializeField]
	private PlayerProfile m_player;
	[SerializeField]
	private PlayerProfile m_rival;

	[SerializeField] private ZalnoviaText m_teamName;

	[SerializeField] private ZalnoviaImage m_teamIcon;

	[SerializeField] private ZalnoviaImage m_profileImage;
	
	[SerializeField] private ZalnoviaText m_points;

	[SerializeField] private GameObject m_playerIndicator;

	[SerializeField] private GameObject m_rivalIndicator;
	
	private void Update()
	{
		refresh(Index);
	}

	protected override void OnIndexChanged(int index)
	{
		base.OnIndexChanged(index);
		refresh(index);
	}

	private void refresh(int index)
	{
		int position = index + 1;
		
		// Without a race manager or a track nothing changes, and the row keeps whatever it showed
		// last.
		if(!RaceManager.HasInstance || RaceManager.Track == null)
		{
			return;
		}
		
		// no team in this spot yet
		if(position > RaceManager.Track.NumTeams)
		{
			m_teamIcon.color = Color.white;
			m_profileImage.transform.parent.gameObject.SetActive(false);
			m_playerIndicator.SetActive(false);
			m_rivalIndicator.SetActive(false);
			setTextAnd(m_teamName, "-");
			setTextAnd(m_itemText, "-");
			setTextAnd(m_points, "-");
		}
		else
		{
			TeamInfo teamInfo = RaceManager.Track.GetTeamAtRank(position);
			
			// The Team enum value is used directly as the index into the palette's team colours.
			m_teamIcon.color = Palette.Instance.TeamColors[(int)teamInfo.Team];
			m_teamIcon.gameObject.SetActive(true);
			m_playerIndicator.SetActive(teamInfo.Team == Team.Player);
			m_rivalIndicator.SetActive(teamInfo.Team == Team.Opponent);
			
			// set profile pic
			if(teamInfo.Team == Team.Player || teamInfo.Team == Team.Opponent)
			{
				m_profileImage.transform.parent.gameObject.SetActive(true);
				m_profileImage.sprite = teamInfo.Team == Team.Player ? m_player.Current.m_profilePic : m_rival.Current.m_profilePic;
			}
			else
			{
				m_profileImage.transform.parent.gameObject.SetActive(false);
			}
			
			// what to display, name of team or the player's name 
			if(teamInfo.Team == Team.Player)
			{
				setTextAnd(m_teamName, m_player.Current.m_username);
			}
			else if(teamInfo.Team == Team.Opponent)
			{
				setTextAnd(m_teamName, m_rival.Current.m_username);
			}
			else
			{
				setTextAnd(m_teamName, teamInfo.Name);				
			}
			
			// position number
			setTextAnd(m_itemText, position.ToString());
			
			// teams score
			setTextAnd(m_points, string.Format("{0} PTS", teamInfo.m_score));
		}
	}

	/// <summary>
	/// Labels that are not assigned are skipped rather than written.
	/// </summary>
	private void setTextAnd(ZalnoviaText label, string text)
	{
		if(label != null)
		{
			label.text = text;
		}
	}
}
