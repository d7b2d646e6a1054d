/*
 * A serializable point on an AI driving line, stored as left and right edge positions with
 * per-side run-off, kerb, asphalt and gravel widths. The centre, interpolated and run-off
 * positions are computed from the two edges on each read. Setting the centre moves both edges
 * together. The point's cameras are handed out in turn, one rotation per driver.
 */
using UnityEngine;

[System.Serializable]
public class AITrackPoint
{
	public enum EType
	{
		Normal,
		StartLine,
		PitStart,
		PitEnd,
		PitLane,
		PitLaneFast,
		PitPlayer1,
		PitPlayer2,
		PitTeam1,
		PitTeam2,
		PitTeam3,
		PitTeam4,
		PitTeam5,
		PitTeam6,
		PitTeam7,
		PitTeam8,
		PitTeam9,
		PitTeam10,
		PitSafety,
		PitLaneStartLine,
		Grid1,
		Grid2,
		StartSector
	}
	
	public EType Type;
	public Vector3 PositionLeft = new Vector3(-5f, 0f, 0f);
	public Vector3 PositionRight = new Vector3(5f, 0f, 0f);
	public float RunOffWidthLeft;
	public float RunOffWidthRight;
	public float KerbWidthLeft;
	public float KerbWidthRight;
	public float AsphaltWidthLeft;
	public float AsphaltWidthRight;
	public float GravelWidthLeft;
	public float GravelWidthRight;
	private int nextCameraDriver0;
	private int nextCameraDriver1;
	public Cinemachine.CinemachineVirtualCameraBase[] Cameras;
	public int FirstSpan = -1;

    public Cinemachine.CinemachineVirtualCameraBase SelectNextCamera(int driverIndex)
    {
        if (Cameras == null || Cameras.Length == 0)
            return null;
        // Only index 1 has its own counter; any other index shares the driver-0 rotation. With 3
        // cameras, repeated calls give cameras 0, 1, 2, 0.
        if (driverIndex == 1)
            return Cameras[(nextCameraDriver1++) % Cameras.Length];

        return Cameras[(nextCameraDriver0++) % Cameras.Length];
    }

    public Vector3 Position
	{
		get { return 0.5f * (PositionLeft + PositionRight); }
		set
		{
			// Shifting both edges by the same delta keeps the track width, e.g. moving the centre
			// from (0,0,0) to (1,0,0) adds (1,0,0) to each edge.
			var delta = value - Position;
			PositionLeft = PositionLeft + delta;
			PositionRight = PositionRight + delta;
		}
	}

	public Vector3 GetPosition(float t)
	{
		// t = 0 gives the left edge, 1 the right and 0.5 the centre; values outside 0..1
		// extrapolate past the edges.
		return PositionLeft + t * (PositionRight - PositionLeft);
	}

	public Vector3 RunOffPositionLeft
	{
		// Pushes outward, away from the right edge; if both edges coincide the direction is zero
		// and the left edge is returned.
		get { return PositionLeft + RunOffWidthLeft * (PositionLeft - PositionRight).normalized; }
	}

	public Vector3 RunOffPositionRight
	{
		get { return PositionRight + RunOffWidthRight * (PositionRight - PositionLeft).normalized; }
	}

	public AITrackPoint Duplicate()
	{
		var p = new AITrackPoint();
		p.PositionLeft = PositionLeft;
		p.PositionRight = PositionRight;
		// Special markers are reduced to PitLane or Normal; cameras and FirstSpan are not copied.
		if (IsPitLane || Type == EType.PitStart)
			p.Type = EType.PitLane;
		else
			p.Type = EType.Normal;
		p.KerbWidthLeft = KerbWidthLeft;
		p.KerbWidthRight = KerbWidthRight;
		p.RunOffWidthLeft = RunOffWidthLeft;
		p.RunOffWidthRight = RunOffWidthRight;
		p.AsphaltWidthLeft = AsphaltWidthLeft;
		p.AsphaltWidthRight = AsphaltWidthRight;
		p.GravelWidthLeft = GravelWidthLeft;
		p.GravelWidthRight = GravelWidthRight;
		return p;
	}

	public void CopyInfoFrom(AITrackPoint closestPoint)
	{
		Type = closestPoint.Type;
		KerbWidthLeft = closestPoint.KerbWidthLeft;
		KerbWidthRight = closestPoint.KerbWidthRight;
		RunOffWidthLeft = closestPoint.RunOffWidthLeft;
		RunOffWidthRight = closestPoint.RunOffWidthRight;
		AsphaltWidthLeft = closestPoint.AsphaltWidthLeft;
		AsphaltWidthRight = closestPoint.AsphaltWidthRight;
		GravelWidthLeft = closestPoint.GravelWidthLeft;
		GravelWidthRight = closestPoint.GravelWidthRight;
	}

	public bool IsPitLane
	{
		// Depends on enum order: every value from PitLane to PitLaneStartLine, including player,
		// team and safety pit points, counts as pit lane.
		get { return (Type >= EType.PitLane && Type <= EType.PitLaneStartLine); }
	}

	public bool IsPitLaneSlow
	{
		get { return (Type >= EType.PitLane && Type <= EType.PitLaneStartLine && Type != EType.PitLaneFast); }
	}
}
