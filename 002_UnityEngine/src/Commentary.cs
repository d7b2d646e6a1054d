using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One slot of on-screen text, either the single commentary line or one per-driver feedback pop-up.
/// A Duration of 0 means the slot is idle and never counts down.
/// </summary>
public struct PlayingLine
{
	public int DriverIndex;
	public EFeedbackActionId ActionId;
	public EFeedbackId FeedbackId;
	public int CommentIndex;
	public int LineIndex;
	public float Duration;
	public int Priority;
	public string Title;
	public string Text;
	public string CancelText;
	public string ConfirmText;

	/// <summary>
	/// Updates the state of the line, and returns true to indicate the line has finished.
	/// </summary>
	/// <returns><c>true</c>, if line finished, <c>false</c> otherwise.</returns>
	/// <param name="dt">Elapsed time.</param>
	public bool Update(float dt)
	{
		// A line with no time left never reports finishing a second time, because the countdown
		// only runs while Duration is positive.
		if (Duration > 0.0f)
		{
			Duration -= dt;
			if (Duration <= 0.0f)
			{
				Duration = 0.0f;
				// Priority drops to 0 so any commentary with a priority above 0 can take over once
				// this line expires.
				Priority = 0;
				Text = null;
				CancelText = null;
				ConfirmText = null;
				return true;
			}
		}

		return false;
	}
}

/// <summary>
/// Data class and related methods for generating Commentary messages.
/// </summary>
public class Commentary : MonoBehaviour
{
	/// <summary>
	/// Per-feedback cooldown kept apart for each of the two drivers. Any driver index other than 0
	/// maps to Driver2.
	/// </summary>
	private class FeedbackState
	{
		public DriverFeedbackState Driver1;
		public DriverFeedbackState Driver2;
		
		public FeedbackState(DriverFeedback feedback)
		{
			Driver1 = new DriverFeedbackState(feedback);
			Driver2 = new DriverFeedbackState(feedback);
		}
		
		public void Update(float dt)
		{
			if (Driver1 != null)
			{
				Driver1.Update(dt);
			}
			if (Driver2 != null)
			{
				Driver2.Update(dt);
			}
		}
		
		public DriverFeedbackState GetForDriver(int driverIndex)
		{
			if (driverIndex == 0)
			{
				return Driver1;
			}
			else
			{
				return Driver2;
			}
		}
	}
	
	private class DriverFeedbackState
	{
		private bool isPlaying;
		private float waitTime;
		private DriverFeedback feedback;
		
		public DriverFeedbackState(DriverFeedback feedback)
		{
			this.feedback = feedback;
		}
		
		/// <summary>
		/// Stays false until at least Interval seconds have passed since StopPlaying while the line
		/// was not showing. The timer starts at 0 here, so a newly created state must wait a full
		/// Interval.
		/// </summary>
		public bool CanPlay { get { return !isPlaying && waitTime >= feedback.Interval; } }
		
		public void StartPlaying()
		{
			isPlaying = true;
		}
		
		public void StopPlaying()
		{
			waitTime = 0f;
			isPlaying = false;
		}
		
		public void Update(float dt)
		{
			// The timer is capped once it reaches Interval and is frozen while the line is
			// playing, so the cooldown only counts time the line was off screen.
			if (!isPlaying && waitTime < feedback.Interval)
			{
				waitTime += dt;
			}
		}
	}
	
	public List<DriverFeedback> Feedback = new List<DriverFeedback>();
	public List<CommentaryComment> Comments = new List<CommentaryComment>();

	protected PlayingLine[] CurrentFeedback = new PlayingLine[2];
	protected PlayingLine CurrentComment = new PlayingLine();

	private List<EFeedbackId> feedbacksToNotPlay = new List<EFeedbackId>();
	private Dictionary<EFeedbackId, FeedbackState> feedbackState = new Dictionary<EFeedbackId, FeedbackState>();

	public void StartRace()
	{
		// Both the reappearance bans and the cooldowns last for one race only.
		feedbacksToNotPlay.Clear();
		feedbackState.Clear();
	}

#region feedback

	public bool PlayFeedback(EFeedbackId feedbackId, int driverIndex = 0)
	{
		if (!CanPlayFeedback(feedbackId, driverIndex))
		{
			return false;
		}

		DriverFeedback feedback = GetFeedbackById(feedbackId);
		if (feedback == null)
		{
			return false;
		}

		PlayFeedbackLine(driverIndex, feedbackId);

		return true;
	}

	private bool CanPlayFeedback(EFeedbackId feedbackId, int driverIndex)
	{
		if (RaceManager.GetRaceMode() != RaceManager.F1RaceMode.RealTime)
		{
			return false;
		}

		// Don't play feedback again after the player has indicated one of these options
		if (feedbacksToNotPlay.Contains(feedbackId))
		{
			return false;
		}

		AICar localCar = RaceManager.GetLocalPlayerCar(driverIndex);
		if (localCar.HasRetired || localCar.HasFinishedRace())
		{
			return false;
		}

		// Feedback is held back until the car is on lap 2 or later.
		if (localCar.CurrentLap < 2)
		{
			return false;
		}

		// No feedback plays during the final lap.
		if (RaceManager.IsFinalLap)
		{
			return false;
		}

		// Don't play the feedback if it is currently being played, or has been played recently
		FeedbackState state = feedbackState.ContainsKey(feedbackId) ? feedbackState[feedbackId] : null;
		DriverFeedbackState driverFeedbackState = state != null ? state.GetForDriver(driverIndex) : null;
		if (driverFeedbackState != null && !driverFeedbackState.CanPlay)
		{
			return false;
		}

		return true;
	}

	protected void PlayFeedbackLine(int driverIndex, EFeedbackId feedbackId)
	{
		DriverFeedback feedback = GetFeedbackById(feedbackId);
		// A feedback with no duration shows nothing and starts no cooldown.
		if (feedback.Duration <= 0.0f)
		{
			return;
		}

		// A line still showing for this driver is replaced, so it stops playing and its cooldown
		// starts.
		if (CurrentFeedback[driverIndex].Duration > 0.0f)
		{
			StopCurrentFeedback(driverIndex);
		}

		CurrentFeedback[driverIndex].DriverIndex = driverIndex;
		CurrentFeedback[driverIndex].ActionId = feedback.FeedbackAction;
		// CommentIndex -1 marks this line as feedback rather than commentary.
		CurrentFeedback[driverIndex].CommentIndex = -1;
		CurrentFeedback[driverIndex].FeedbackId = feedbackId;
		CurrentFeedback[driverIndex].LineIndex = 0;
		CurrentFeedback[driverIndex].Duration = feedback.Duration;
		CurrentFeedback[driverIndex].Priority = 0;
		CurrentFeedback[driverIndex].Text = feedback.Message;
		CurrentFeedback[driverIndex].CancelText = feedback.CancelButtonText;
		CurrentFeedback[driverIndex].ConfirmText = feedback.ConfirmButtonText;

		// The state is created lazily on first play. Its timers start at 0, so after the first
		// StopPlaying the feedback must wait its full Interval before returning.
		if (!feedbackState.ContainsKey(feedbackId))
		{
			feedbackState.Add(feedbackId, new FeedbackState(feedback));
		}

		if (driverIndex == 0)
		{
			feedbackState[feedbackId].Driver1.StartPlaying();
			EventRouter.Global.RouteEvent(MultiplayerEventCode.ShowDriverFeedback, CurrentFeedback[0]);
		}
		else
		{
			feedbackState[feedbackId].Driver2.StartPlaying();
			EventRouter.Global.RouteEvent(MultiplayerEventCode.ShowDriverFeedback, CurrentFeedback[1]);
		}
	}

	public void DismissCurrentFeedback(int driverIndex)
	{
		DriverFeedback feedback = GetFeedbackById(CurrentFeedback[driverIndex].FeedbackId);
		// Dismissing bars feedback set to Never or to OnlyIfConfirmed from returning. Only
		// OnlyIfDismissed stays allowed after a dismiss.
		if (feedback.Reappearance == EFeedbackReappearanceType.Never || feedback.Reappearance == EFeedbackReappearanceType.OnlyIfConfirmed)
		{
			feedbacksToNotPlay.Add(feedback.FeedbackId);
		}

		StopCurrentFeedback(driverIndex);
	}

	public void AcceptCurrentFeedback(int driverIndex)
	{
		DriverFeedback feedback = GetFeedbackById(CurrentFeedback[driverIndex].FeedbackId);
		// Accepting is the mirror case: Never and OnlyIfDismissed are barred, and OnlyIfConfirmed
		// stays allowed.
		if (feedback.Reappearance == EFeedbackReappearanceType.Never || feedback.Reappearance == EFeedbackReappearanceType.OnlyIfDismissed)
		{
			feedbacksToNotPlay.Add(feedback.FeedbackId);
		}

		StopCurrentFeedback(driverIndex);
	}

	public void StopCurrentFeedback(int driverIndex)
	{
		EFeedbackId feedbackId = CurrentFeedback[driverIndex].FeedbackId;
		FeedbackState state;
		if (feedbackState.TryGetValue(feedbackId, out state))
		{
			// This restarts the cooldown, so the same feedback cannot reappear until Interval
			// seconds have passed.
			state.GetForDriver(driverIndex).StopPlaying();
		}

		// Resetting to default clears Duration and FeedbackId, so the slot no longer counts down.
		CurrentFeedback[driverIndex] = new PlayingLine();
	}

	#endregion

#region commentary

	/// <summary>
	/// Start a new commentary instance
	/// </summary>
	public void PlayCommentary(ECommentId commentId, string contextString = null, string contextString2 = null, string contextString3 = null, string contextString4 = null)
	{
		if (RaceManager.GetRaceMode() != RaceManager.F1RaceMode.RealTime)
		{
			return;
		}

		int commentIndex = -1;
		int lineIndex = -1;

		// Loop backwards so we find new max priority comments first
		for (int i = Comments.Count - 1; i >= 0; i--)
		{
			CommentaryComment comment = Comments[i];
			if (comment.CommentId == commentId && comment.Messages.Count > 0)
			{
				// Don't play a comment if some comment with a higher priority is currently being played
				if (CurrentComment.Priority >= comment.Priority)
				{
					break;
				}

				// Ensure comment selection progresses through all lines
				comment.LastLinePlayed++;
				// The counter wraps to 0, so every line is used in turn. For example, with 3
				// messages the order goes 1, 2, 0, 1 and onward from a start of 0.
				if (comment.LastLinePlayed == comment.Messages.Count)
				{
					comment.LastLinePlayed = 0;
				}

				commentIndex = i;
				lineIndex = comment.LastLinePlayed;
				break;
			}
		}

		if (commentIndex >= 0 && lineIndex >= 0)
		{
			PlayCommentaryLine(commentIndex, lineIndex, contextString, contextString2, contextString3, contextString4);
		}
	}

	protected void PlayCommentaryLine(int commentIndex, int lineIndex, string contexString, string contextString2, string contextString3, string contextString4)
	{
		CommentaryComment comment = Comments[commentIndex];
		if (comment.Duration <= 0.0f)
		{
			return;
		}

		CurrentComment.CommentIndex = commentIndex;
		CurrentComment.LineIndex = lineIndex;
		CurrentComment.Duration = comment.Duration;
		CurrentComment.Priority = comment.Priority;
		CurrentComment.Title = comment.Title;

		// The message text is a format string. Placeholders {0} to {3} are filled by the context
		// strings, and nulls format as empty.
		CurrentComment.Text = string.Format(comment.Messages[lineIndex], contexString, contextString2, contextString3, contextString4);

		EventRouter.Global.RouteEvent(MultiplayerEventCode.ShowCommentary, CurrentComment);
	}

	public void StopCurrentCommentary()
	{
		CurrentComment = new PlayingLine();
	}

	#endregion

	public void StopAllCommentary()
	{
		EventRouter.Global.RouteEvent(MultiplayerEventCode.HideCommentaryAndFeedback);

		StopCurrentCommentary();
		StopCurrentFeedback(0);
		StopCurrentFeedback(1);
	}

	private void Update()
	{
		CurrentComment.Update(Time.deltaTime);
		// Feedback durations are milliseconds of unscaled time, as UIDriverFeedback counts them. A
		// line that runs out, whether the panel timed it out, hid it or never showed it, stops
		// playing, so its cooldown starts and it may play again.
		for (int i = 0; i < CurrentFeedback.Length; i++)
		{
			if (CurrentFeedback[i].Update(Time.unscaledDeltaTime * 1000.0f))
			{
				StopCurrentFeedback(i);
			}
		}

		// Cooldowns advance every frame, including while no line is showing.
		foreach (KeyValuePair<EFeedbackId, FeedbackState> fs in feedbackState)
		{
			fs.Value.Update(Time.deltaTime);
		}
	}

	private DriverFeedback GetFeedbackById(EFeedbackId id)
	{
		DriverFeedback feedback = null;
		// Loop backwards to overwrite the earlier lines with more recently written ones (hot-reload support)
		for (int i = Feedback.Count - 1; i >= 0; i--)
		{
			// Entries with an empty message are skipped, so the lookup falls back to an earlier
			// entry with the same id or returns null.
			if (Feedback[i].FeedbackId == id && Feedback[i].Message.Length > 0)
			{
				feedback = Feedback[i];
				break;
			}
		}

		return feedback;
	}
}
