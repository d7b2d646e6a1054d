/*
 * Turns an editable list of AITrackPoints into a baked chain of cross-track spans, and runs the
 * race and qualifying simulation for the cars registered against it. In the editor,
 * ImportFromMeshes builds the point list from two MeshTrack importers and ApplyTransform folds the
 * object's transform into the points. Bake then cuts the main-loop and pit-lane segments into
 * spans about five units apart and fills in racing line, corner radius and distance along the lap.
 * Cars get indices from RegisterCar, and those indices are shared by the per-span car bitmasks,
 * the overlap masks used for collisions and the rank lists. At run time RaceUpdate does the
 * per-frame work and commentary, while RaceFixedUpdate advances physics in fixed 0.02-second
 * steps; SetUpTeams has to run after the cars register and before RaceRankUpdate, which scores
 * teams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// TrackPoints is ordered with the main loop first and the pit lane after it: NumMainLoopPoints
/// stops at the first IsPitLane point, and Bake, the gizmos and the pit-span code all rely on that
/// split.
/// </summary>
public class AITrack : MonoBehaviour
{
    [Serializable]
    public class Span
    {
        public readonly Vector3 Left;
        public readonly Vector3 Right;
        /// <summary>
        /// Lateral fraction across the span: 0 is the Left edge and 1 is the Right edge. AddSpans
        /// creates it at 0.5 (the centre), and Bake moves it to where the racing-line spline
        /// crosses.
        /// </summary>
        public float Line;
        /// <summary>
        /// Filled by Bake from RadiusOf3Points over the racing-line points of this span and its two
        /// neighbours; 0 means the three points were too close to collinear, so it reads as
        /// straight.
        /// </summary>
        public float Radius;
        /// <summary>
        /// Starts equal to the constructor's line value, so it stays at the centre unless Bake
        /// finds an OuterLineSpline to snap to.
        /// </summary>
        public float OuterLine;
        public float OuterRadius;
        /// <summary>
        /// Distance from span 0 measured between span centres. Main-loop spans rise from 0, and
        /// Bake remaps pit-lane spans onto the same lap scale.
        /// </summary>
        public float Distance;
        public readonly int TrackPoint0;
        public readonly int TrackPoint1;
        /// <summary>
        /// The t at which this span was cut between its two track points, in the range [0, 1).
        /// </summary>
        public readonly float TrackPointLerp;
        /// <summary>
        /// Bitmask of cars touching this span, bit n for car index n. UpdateTouchedSpans clears it
        /// and AddSpanCar rebuilds it every race frame.
        /// </summary>
        public uint Cars;

        public Span(Vector3 left, Vector3 right, float line, int trackPoint0, int trackPoint1, float trackPointLerp)
        {
            this.Left = left;
            this.Right = right;
            this.Line = line;
            this.Radius = 0.0f;
            this.OuterLine = line;
            this.OuterRadius = 0.0f;
            this.Distance = 0.0f;
            this.TrackPoint0 = trackPoint0;
            this.TrackPoint1 = trackPoint1;
            this.TrackPointLerp = trackPointLerp;
            this.Cars = 0U;
        }

        /// <summary>
        /// Projects onto the ground plane: world x becomes 2D x and world z becomes 2D y, dropping
        /// the height.
        /// </summary>
        public Vector2 Left2d
        {
            get
            {
                Vector3 left = this.Left;
                return new Vector2(left.x, this.Left.z);
            }
        }

        public Vector2 Right2d
        {
            get
            {
                Vector3 right = this.Right;
                return new Vector2(right.x, this.Right.z);
            }
        }

        public Vector3 LinePosition
        {
            get
            {
                return Vector3.Lerp(this.Left, this.Right, this.Line);
            }
        }

        public Vector3 LinePosition2d
        {
            get
            {
                return AICar.Vector3dTo2d(Vector3.Lerp(this.Left, this.Right, this.Line));
            }
        }

        /// <summary>
        /// Edge-to-edge length in metres; AdjustLine uses it to turn a metre offset into a Line
        /// fraction.
        /// </summary>
        public float Width
        {
            get
            {
                return (this.Right - this.Left).magnitude;
            }
        }

        /// <summary>
        /// Unclamped: t below 0 or above 1 extrapolates past the edges.
        /// </summary>
        public Vector3 GetPosition(float t)
        {
            return Vector3.Lerp(this.Left, this.Right, t);
        }

        public Vector3 GetPosition2d(float t)
        {
            return AICar.Vector3dTo2d(this.Left + t * (this.Right - this.Left));
        }

        /// <summary>
        /// Clamps a lateral fraction so a car of the given half-width stays between the edges.
        /// Example: width 10 and half-width 1.2 give num 0.12, so t is kept in [0.12, 0.88] and t =
        /// 0.95 returns 0.88. If the half-width is more than half the span width, num exceeds 0.5
        /// and the result is 1 - num whatever t is.
        /// </summary>
        public float ClampLine(float t, float carHalfWidth)
        {
            float magnitude = (this.Right - this.Left).magnitude;
            float num = carHalfWidth / magnitude;
            return Mathf.Min(1f - num, Mathf.Max(num, t));
        }

        /// <summary>
        /// Projects a world offset onto the left-to-right direction, turns it from metres into a
        /// fraction by dividing by Width, adds it to Line and clamps with a half-width of 1.2.
        /// Example: width 10 and an offset 2 units toward Right raise Line by 0.2.
        /// </summary>
        public void AdjustLine(Vector3 offset, float carHalfWidth)
        {
            Vector3 normalized = (this.Right - this.Left).normalized;
            this.Line = this.ClampLine(this.Line + Vector3.Dot(normalized, offset) / this.Width, 1.2f);
        }

        /// <summary>
        /// Signed distance of pos from the infinite line through the two edges, measured along
        /// Perp2d of the edge direction. Example: Left (0,0) and Right (1,0) give a normal of
        /// (0,-1), so pos (5,-3) returns 3 and pos (5,3) returns -3.
        /// </summary>
        public float PointDistance(Vector2 pos)
        {
            return Vector2.Dot(pos - this.Left2d, AITrack.Perp2d(this.Right2d - this.Left2d).normalized);
        }

        /// <summary>
        /// The normal runs from the left edge across the track toward the right edge. The run-off
        /// width is interpolated between the two track points by TrackPointLerp, so the wall
        /// follows the widths smoothly along the segment.
        /// </summary>
        public Plane2d GetWallLeft(AITrack track)
        {
            AITrackPoint trackPoint = track.TrackPoints[this.TrackPoint0];
            AITrackPoint trackPoint2 = track.TrackPoints[this.TrackPoint1];
            float num = Mathf.Lerp(trackPoint.RunOffWidthLeft, trackPoint2.RunOffWidthLeft, this.TrackPointLerp);
            var normalized = (this.Right2d - this.Left2d).normalized;
            return new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Left2d, normalized) + num
            };
        }

        /// <summary>
        /// Mirror of GetWallLeft: the normal runs from the right edge toward the left, and the
        /// right-hand run-off widths are used.
        /// </summary>
        public Plane2d GetWallRight(AITrack track)
        {
            AITrackPoint trackPoint = track.TrackPoints[this.TrackPoint0];
            AITrackPoint trackPoint2 = track.TrackPoints[this.TrackPoint1];
            float num = Mathf.Lerp(trackPoint.RunOffWidthRight, trackPoint2.RunOffWidthRight, this.TrackPointLerp);
            var normalized = (this.Left2d - this.Right2d).normalized;
            return new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Right2d, normalized) + num
            };
        }

        /// <summary>
        /// Builds four planes that share the left wall's normal: inner sits on the left edge and
        /// the others are offset by the interpolated kerb, asphalt and gravel widths. Mathf.Max
        /// turns a negative interpolated width into 0, so that plane then coincides with inner.
        /// </summary>
        public void GetKerbLeft(out Plane2d inner, out Plane2d outer, out Plane2d asphalt, out Plane2d gravel, AITrack track)
        {
            AITrackPoint trackPoint = track.TrackPoints[this.TrackPoint0];
            AITrackPoint trackPoint2 = track.TrackPoints[this.TrackPoint1];
            var normalized = (this.Right2d - this.Left2d).normalized;
            inner = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Left2d, normalized)
            };
            outer = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Left2d, normalized) + Mathf.Max(0f, Mathf.Lerp(trackPoint.KerbWidthLeft, trackPoint2.KerbWidthLeft, this.TrackPointLerp))
            };
            asphalt = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Left2d, normalized) + Mathf.Max(0f, Mathf.Lerp(trackPoint.AsphaltWidthLeft, trackPoint2.AsphaltWidthLeft, this.TrackPointLerp))
            };
            gravel = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Left2d, normalized) + Mathf.Max(0f, Mathf.Lerp(trackPoint.GravelWidthLeft, trackPoint2.GravelWidthLeft, this.TrackPointLerp))
            };
        }

        /// <summary>
        /// Mirror of GetKerbLeft for the right edge, using the right-hand widths and a normal
        /// pointing from the right edge toward the left.
        /// </summary>
        public void GetKerbRight(out Plane2d inner, out Plane2d outer, out Plane2d asphalt, out Plane2d gravel, AITrack track)
        {
            AITrackPoint trackPoint = track.TrackPoints[this.TrackPoint0];
            AITrackPoint trackPoint2 = track.TrackPoints[this.TrackPoint1];
            var normalized = (this.Left2d - this.Right2d).normalized;
            inner = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Right2d, normalized)
            };
            outer = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Right2d, normalized) + Mathf.Max(0f, Mathf.Lerp(trackPoint.KerbWidthRight, trackPoint2.KerbWidthRight, this.TrackPointLerp))
            };
            asphalt = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Right2d, normalized) + Mathf.Max(0f, Mathf.Lerp(trackPoint.AsphaltWidthRight, trackPoint2.AsphaltWidthRight, this.TrackPointLerp))
            };
            gravel = new Plane2d
            {
                Normal = normalized,
                Distance = -Vector2.Dot(this.Right2d, normalized) + Mathf.Max(0f, Mathf.Lerp(trackPoint.GravelWidthRight, trackPoint2.GravelWidthRight, this.TrackPointLerp))
            };
        }
    }

    public enum EEditMode
    {
        Road,
        Kerb,
        Asphalt,
        Gravel,
        RunOff,
        Altitude
    }

    /// <summary>
    /// Default search radius for GetClosestPoint when ImportFromMeshes matches old points to new
    /// ones; a point 10 or more units away does not match.
    /// </summary>
    private const float kMatchPointDistanceThreshold = 10f;

    public EEditMode EditMode;
    public AITrackWetness Wetness;
    /// <summary>
    /// Lateral offset of grid slots from the line through Grid1 and Grid2: odd ranks go to one side
    /// and even ranks to the other.
    /// </summary>
    public float PolePositionGridOffset = 4f;
    /// <summary>
    /// In this class it only decides which side of the pit lane the pit marker boxes are drawn in
    /// OnDrawGizmos.
    /// </summary>
    public bool PitGarageOnLeft;
    /// <summary>
    /// Optional. When set, Bake snaps each span's Line to where this spline crosses the span.
    /// </summary>
    public WaypointSpline RacingLineSpline;
    public WaypointSpline OuterLineSpline;
    
    /// <summary>
    /// Passed, together with QualifyingGearingAI, to RaceManager.Qualify for every car the
    /// qualifying coroutines start.
    /// </summary>
    public EAerodynamics QualifyingAerodynamicsAI = EAerodynamics.Neutral;
    public EGearing QualifyingGearingAI = EGearing.Neutral;

    /// <summary>
    /// Main loop points come first and pit lane points follow. ImportFromMeshes replaces the whole
    /// list, and Bake writes each point's FirstSpan.
    /// </summary>
    [HideInInspector]
    public List<AITrackPoint> TrackPoints = new List<AITrackPoint>();

    [Header("Mesh Import")]
    public MeshTrack MeshTrackTrack;
    public MeshTrack MeshTrackPitLane;

    /// <summary>
    /// Null until SetUpTeams runs, so the team queries and updateTeamRankings need SetUpTeams
    /// first. updateTeamRankings re-sorts it, so position i holds the team ranked i + 1.
    /// </summary>
    private List<TeamInfo> m_teamInfo;
    private RaceResult m_raceResult;
    private TeamScoreComparer m_teamScoreComparer = new TeamScoreComparer();

    /// <summary>
    /// A list index is the car index returned by RegisterCar. UnregisterCar nulls a slot instead of
    /// removing it, so later indices and the bitmask positions stay valid.
    /// </summary>
    protected List<AICar> cars = new List<AICar>();
    /// <summary>
    /// Main-loop spans occupy [0, numMainLoopSpans) and pit-lane spans follow; Bake rebuilds the
    /// list.
    /// </summary>
    protected List<Span> spans = new List<Span>();
    protected float m_trackDistance;
    protected const float kSpanSpacing = 5f;
    protected int numMainLoopSpans;
    /// <summary>
    /// Set by Bake to the span index at the PitStart point, or -1 if none is found.
    /// </summary>
    protected int pitLaneStartSpan;
    protected int pitLaneEndSpan;
    /// <summary>
    /// Index of the pit span at the pit lane start line; Bake falls back to the middle pit span
    /// when no point has that type.
    /// </summary>
    protected int pitLaneStartLineSpan;

    /// <summary>
    /// Reset by StartRace and StartQualify and advanced by RaceUpdate; used to fire the weather
    /// commentary once at 15 seconds.
    /// </summary>
    private float m_raceTime;
    /// <summary>
    /// Time still owed to the physics: RaceFixedUpdate adds dt and consumes it in 0.02-second
    /// steps, carrying the remainder into the next call.
    /// </summary>
    private float m_physTime;
    /// <summary>
    /// Cleared by InitRace and set once the weather commentary has played; overtake commentary in
    /// RaceRankUpdate waits for it.
    /// </summary>
    private bool m_weatherUpdateDone;
    /// <summary>
    /// When set, the qualifying update runs only for this car until it qualifies, and physics runs
    /// only for this car and for cars that already qualified.
    /// </summary>
    public AICar m_soloSimulatedCar;
    /// <summary>
    /// Race ranks from before the latest UpdateRaceRank, indexed by car index, so overtakes can be
    /// detected.
    /// </summary>
    private List<int> oldRaceRanks = new List<int>();

    public int NumPoints
    {
        get { return TrackPoints.Count; }
    }

    /// <summary>
    /// Index of the first pit-lane point, which is also the count of main-loop points; equals
    /// TrackPoints.Count when there is no pit lane.
    /// </summary>
    public int NumMainLoopPoints
    {
        get
        {
            int i = 0;
            for (; (i < TrackPoints.Count); ++i)
            {
                if (TrackPoints[i].IsPitLane)
                    break;
            }
            return i;
        }
    }

    /// <summary>
    /// Index of the first PitStart point, or -1 if there is none; PitEndPoint works the same way
    /// for PitEnd.
    /// </summary>
    public int PitStartPoint
    {
        get
        {
            for (int i = 0; (i < TrackPoints.Count); ++i)
            {
                if (TrackPoints[i].Type == AITrackPoint.EType.PitStart)
                    return i;
            }
            return -1;
        }
    }

    public int PitEndPoint
    {
        get
        {
            for (int i = 0; (i < TrackPoints.Count); ++i)
            {
                if (TrackPoints[i].Type == AITrackPoint.EType.PitEnd)
                    return i;
            }
            return -1;
        }
    }

    public AITrackPoint.EType GetPointType(int spanIndex)
    {
        return TrackPoints[spanIndex].Type;
    }

    /// <summary>
    /// Unit direction from point i to the next point. With fewer than two points it returns +Z. At
    /// the last index, looping wraps to point 0; otherwise it uses the direction from the previous
    /// point, so with 5 points, i = 4 gives the direction from point 3 to point 4.
    /// </summary>
    public Vector3 GetPointDir(int i, bool pit = true, bool looping = false)
    {
        if (TrackPoints.Count < 2)
            return new Vector3(0f, 0f, 1f);

        int a = i;
        int b = a + 1;
        if (b == TrackPoints.Count)
        {
            if (looping)
            {
                b = 0;
            }
            else
            {
                b = a;
                a -= 1;
            }
        }

        return (TrackPoints[b].Position - TrackPoints[a].Position).normalized;
    }

    /// <summary>
    /// Unit vector from the left edge to the right edge; a zero vector when the edges coincide,
    /// which avoids normalising zero.
    /// </summary>
    public Vector3 GetPointPerp(int i)
    {
        AITrackPoint pt = TrackPoints[i];
        Vector3 prep = pt.PositionRight - pt.PositionLeft;
        if (prep.sqrMagnitude > 0f)
            prep.Normalize();
        return prep;
    }

    /// <summary>
    /// Draws the main loop as a closed ring, then chains the pit lane from the PitStart point
    /// through every pit point and back to PitEndPoint. It adds boxes at pit pads, 14 grid slots
    /// and camera frustums.
    /// </summary>
    private void OnDrawGizmos()
    {
        int i0 = this.NumMainLoopPoints;

        Gizmos.color = new Color(0f, 1f, 0f);
        // Starting from the last main point makes the first segment close the loop from that point
        // back to point 0; with no main points nothing is drawn.
        int i = i0 - 1;
        for (int i1 = 0; (i1 < i0); ++i1)
        {
            this.DrawTrackSegment(i, i1, false);
            i = i1;
        }

        if (i0 < NumPoints)
        {
            int ps = PitStartPoint;
            if (ps >= 0)
            {
                Gizmos.color = new Color(1f, 0.5f, 0f);
                // The pit chain begins at the main-loop PitStart point, so the first pit segment
                // joins the track to the pit lane.
                i = ps;
                for (int i1 = i0; (i1 < NumPoints); ++i1)
                {
                    this.DrawTrackSegment(i, i1, true);

                    AITrackPoint pt = (AITrackPoint)TrackPoints[i];
                    // Every type whose enum value lies between PitSafety and PitTeam10 is treated
                    // as a pit pad.
                    if (((int)pt.Type >= (int)AITrackPoint.EType.PitSafety) && ((int)pt.Type <= (int)AITrackPoint.EType.PitTeam10))
                    {
                        // Draw pit marker
                        Vector3 dir = GetPointDir(i, true, false);
                        Vector3 left = pt.PositionLeft;
                        Vector3 right = pt.PositionRight;

                        // With the garage on the left the box sits half a track width beyond the
                        // left edge; otherwise left + 1.5 × (right − left) puts it half a width
                        // beyond the right edge.
                        Vector3 p = PitGarageOnLeft ? (left - 0.5f * (right - left)) : (left + 1.5f * (right - left));

                        Quaternion r = Quaternion.LookRotation(dir, Vector3.up);

                        // The matrix is reset after each box so later gizmos are not drawn in this
                        // box's space.
                        Gizmos.matrix = Matrix4x4.Translate(p) * Matrix4x4.Rotate(r);
                        Gizmos.DrawWireCube(Vector3.zero, new Vector3(2.4f, 1f, 6f));
                        Gizmos.matrix = Matrix4x4.identity;
                    }

                    i = i1;
                }

                int pe = PitEndPoint;
                if (pe >= 0)
                {
                    this.DrawTrackSegment(NumPoints - 1, pe, true);
                }
            }
        }

        // Draw grid boxes
        Gizmos.color = Color.green;
        // Ranks 1 to 14 from GetGridPositionAndRotation; without both Grid1 and Grid2 points all
        // boxes land at the origin.
        for (int g = 1; g <= 14; ++g)
        {
            Vector3 p;
            Quaternion r;
            GetGridPositionAndRotation(g, out p, out r);
            Gizmos.matrix = Matrix4x4.Translate(p) * Matrix4x4.Rotate(r);
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(2.4f, 0.01f, 6f));
            Gizmos.matrix = Matrix4x4.identity;
        }

		// Draw cameras
		Gizmos.color = Color.cyan;
		foreach (AITrackPoint trackPoint in TrackPoints)
		{
			if ((trackPoint.Cameras != null) && (trackPoint.Cameras.Length > 0))
			{
				// Raised 2 units above the point that carries the cameras.
				Gizmos.matrix = Matrix4x4.Translate(trackPoint.Position + new Vector3(0,2,0));
				Gizmos.DrawFrustum(Vector3.zero, 45f, 4f, 1, 1);
				Gizmos.matrix = Matrix4x4.identity;
			}
		}

    }

    /// <summary>
    /// Draws the centre line and both edges between two points, lifted 0.1 units above them.
    /// </summary>
    private void DrawTrackSegment(int i0, int i1, bool pit)
    {
        AITrackPoint pt0 = (AITrackPoint)TrackPoints[i0];
        AITrackPoint pt1 = (AITrackPoint)TrackPoints[i1];

        Vector3 off = new Vector3(0f, 0.1f, 0f);

        Vector3 p0 = pt0.Position + off;
        Vector3 p1 = pt1.Position + off;
        Vector3 l0 = pt0.PositionLeft + off;
        Vector3 r0 = pt0.PositionRight + off;

        Vector3 l1 = pt1.PositionLeft + off;
        Vector3 r1 = pt1.PositionRight + off;

        Gizmos.DrawLine(p0, p1);

        Gizmos.DrawLine(l0, l1);
        Gizmos.DrawLine(r0, r1);
    }

    private void OnDrawGizmosSelected()
    {
        // Draw all the points
        foreach (AITrackPoint pt in TrackPoints)
        {
            Gizmos.color = pt.IsPitLane
                ? new Color(1, 0.5f, 0)
                : new Color(0, 1, 0);

            Gizmos.DrawSphere(pt.Position, 1f);
            Gizmos.DrawSphere(pt.PositionLeft, 0.5f);
            Gizmos.DrawSphere(pt.PositionRight, 0.5f);

            // Start line, sector and pit start line points get a 20-unit magenta pillar at each
            // edge, centred 10 units up so its base rests on the point.
            if (pt.Type == AITrackPoint.EType.StartSector ||
                pt.Type == AITrackPoint.EType.StartLine ||
                pt.Type == AITrackPoint.EType.PitLaneStartLine)
            {
                var fakeMyBad = new Vector3(3, 20, 3);
                var updir = 20 * 0.5f * Vector3.up;

                Gizmos.color = Color.magenta;
                Gizmos.DrawCube(pt.PositionLeft + updir, fakeMyBad);
                Gizmos.DrawCube(pt.PositionRight + updir, fakeMyBad);
                Gizmos.DrawLine(pt.PositionLeft, pt.PositionRight);
            }
        }

        // Draw main loop
        int i0 = this.NumMainLoopPoints;
        // Same ring and pit-chain order as OnDrawGizmos, but drawing the width bands instead of
        // the centre line.
        int i = i0 - 1;
        for (int i1 = 0; (i1 < i0); ++i1)
        {
            this.DrawTrackSegmentSelected(i, i1, false);
            i = i1;
        }

        if (i0 < this.NumPoints)
        {
            int ps = this.PitStartPoint;
            if (ps >= 0)
            {
                Gizmos.color = new Color(1f, 0.5f, 0f);
                i = ps;
                for (int i1 = i0; (i1 < NumPoints); ++i1)
                {
                    DrawTrackSegmentSelected(i, i1, true);
                    i = i1;
                }

                int pe = PitEndPoint;
                if (pe >= 0)
                {
                    this.DrawTrackSegmentSelected(this.NumPoints - 1, pe, true);
                }
            }
        }
    }

    /// <summary>
    /// Draws the kerb, asphalt, gravel and run-off bands as lines offset from each edge along
    /// GetPointPerp: left widths are subtracted, moving outward to the left, and right widths are
    /// added. The run-off band is drawn unconditionally.
    /// </summary>
    private void DrawTrackSegmentSelected(int i0, int i1, bool pit)
    {
        AITrackPoint pt0 = (AITrackPoint)this.TrackPoints[i0];
        AITrackPoint pt1 = (AITrackPoint)this.TrackPoints[i1];

        Vector3 off = new Vector3(0f, 0.1f, 0f);

        Vector3 l0 = pt0.PositionLeft + off;
        Vector3 r0 = pt0.PositionRight + off;
        Vector3 l1 = pt1.PositionLeft + off;
        Vector3 r1 = pt1.PositionRight + off;

        Vector3 p0 = GetPointPerp(i0);
        Vector3 p1 = GetPointPerp(i1);

        // Kerb left      
        if ((pt0.KerbWidthLeft != 0f) || (pt1.KerbWidthRight != 0f))
        {
            Gizmos.color = new Color(1f, 0f, 0f);
            Gizmos.DrawLine(l0 - pt0.KerbWidthLeft * p0, l1 - pt1.KerbWidthLeft * p1);
            Gizmos.DrawLine(r0 + pt0.KerbWidthRight * p0, r1 + pt1.KerbWidthRight * p1);
        }

        // Asphalt left          
        if ((pt0.AsphaltWidthLeft != 0f) || (pt1.AsphaltWidthRight != 0f))
        {
            Gizmos.color = new Color(0.7f, 0.7f, 0.7f);
            Gizmos.DrawLine(l0 - pt0.AsphaltWidthLeft * p0, l1 - pt1.AsphaltWidthLeft * p1);
            Gizmos.DrawLine(r0 + pt0.AsphaltWidthRight * p0, r1 + pt1.AsphaltWidthRight * p1);
        }

        // Gravel left
        if ((pt0.GravelWidthLeft != 0f) || (pt1.GravelWidthRight != 0f))
        {
            Gizmos.color = new Color(1f, 0.5f, 0f);
            Gizmos.DrawLine(l0 - pt0.GravelWidthLeft * p0, l1 - pt1.GravelWidthLeft * p1);
            Gizmos.DrawLine(r0 + pt0.GravelWidthRight * p0, r1 + pt1.GravelWidthRight * p1);
        }

        // Run off left
        Gizmos.color = new Color(0f, 1f, 0f);
        Gizmos.DrawLine(l0 - pt0.RunOffWidthLeft * p0, l1 - pt1.RunOffWidthLeft * p1);
        Gizmos.DrawLine(r0 + pt0.RunOffWidthRight * p0, r1 + pt1.RunOffWidthRight * p1);
    }

    /// <summary>
    /// Finds the last Grid1 and Grid2 points; if either is missing it returns the origin and
    /// identity. Slot spacing is the Grid1-to-Grid2 distance, rank 1 sits at Grid1 and each later
    /// rank moves one spacing further toward Grid2, alternating sides.
    /// </summary>
    public void GetGridPositionAndRotation(int ranking, out Vector3 pos, out Quaternion rot)
    {
        int g0 = -1;
        int g1 = -1;
        for (int i = 0; i < this.TrackPoints.Count; ++i)
        {
            if (this.TrackPoints[i].Type == AITrackPoint.EType.Grid1)
                g0 = i;
            else if (this.TrackPoints[i].Type == AITrackPoint.EType.Grid2)
                g1 = i;
        }
        if ((g0 == -1) || (g1 == -1))
        {
            pos = Vector3.zero;
            rot = Quaternion.identity;
            return;
        }

        Vector3 pos0 = this.TrackPoints[g0].Position;
        Vector3 pos1 = this.TrackPoints[g1].Position;

        var _gridDist = (pos0 - pos1).magnitude;
        var _gridDir = (pos0 - pos1) / _gridDist;
        var _gridFwd = Vector3.Cross(_gridDir, Vector3.up).normalized;

        // Example: Grid1 (0,0,0), Grid2 (0,0,-8) and offset 4 give dir (0,0,1) and a lateral
        // vector (-1,0,0), so rank 2 lands at (4,0,-8) and rank 3 at (-4,0,-16).
        pos = pos0 - (ranking - 1) * _gridDist * _gridDir;
        if ((ranking & 1) == 1)
            pos += this.PolePositionGridOffset * _gridFwd;
        else
            pos -= this.PolePositionGridOffset * _gridFwd;


        // Cars face along the direction from Grid2 toward Grid1.
        rot = Quaternion.LookRotation(_gridDir, Vector3.up);
    }

    public RaceResult Result
    {
        get
        {
            return m_raceResult;
        }
    }

    /// <summary>
    /// Rank is 1-based; the list order comes from the last updateTeamRankings sort.
    /// </summary>
    public TeamInfo GetTeamAtRank(int rank)
    {
        return m_teamInfo[rank - 1];
    }

    public TeamInfo GetTeam(Team team)
    {
        foreach (TeamInfo ti in m_teamInfo)
        {
            if (ti.Team == team)
            {
                return ti;
            }
        }
        return null;    // no team info for safety
    }

    /// <summary>
    /// Returns a 1-based rank, or 99 when the team has no entry.
    /// </summary>
    public int GetTeamRank(Team team)
    {
        for (int i = 0; (i < m_teamInfo.Count); ++i)
        {
            if (m_teamInfo[i].Team == team)
                return i + 1;
        }
        return 99;
    }

    public int NumTeams
    {
        get
        {
            return m_teamInfo.Count;
        }
    }

    /// <summary>
    /// Builds one TeamInfo per distinct team among the registered cars, in first-seen order and
    /// leaving out Team.Safety. It reads c.Team on every slot, so it has to run before any car is
    /// unregistered.
    /// </summary>
    public void SetUpTeams()
    {
        m_teamInfo = new List<TeamInfo>();

        Team[] teams = cars.Select(c => c.Team).Distinct().ToArray();
        foreach (Team t in teams)
        {
            if (t != Team.Safety)
                m_teamInfo.Add(new TeamInfo(t, GetTeamCars(t)));
        }
    }

    /// <summary>
    /// Resets and sums each team's score from its cars' race ranks, then totals the Player and
    /// Opponent teams to pick the result. If neither team exists, both totals are 0 and the result
    /// is Draw.
    /// </summary>
    private void updateTeamRankings()
    {
        int scorePlayer = 0;
        int scoreOpponent = 0;
        foreach (TeamInfo ti in m_teamInfo)
        {
            ti.m_score = 0;
            foreach (AICar c in ti.Cars)
            {
                ti.m_score += F1GameRules.GetScoreForRank(c.RaceRank);
            }

            if (ti.Team == Team.Player)
                scorePlayer += ti.m_score;
            if (ti.Team == Team.Opponent)
                scoreOpponent += ti.m_score;
        }
        // Sorting with the team comparer defines the order GetTeamAtRank and GetTeamRank read.
        m_teamInfo.Sort(m_teamScoreComparer);
        if (scorePlayer == scoreOpponent)
        {
            m_raceResult = RaceResult.Draw;
        }
        else
        {
            m_raceResult = (scorePlayer > scoreOpponent) ? RaceResult.PlayerWon : RaceResult.RivalWon;
        }
    }

    /// <summary>
    /// Two passes: the first counts matching cars and the second fills the array from the end, so
    /// the result keeps ascending car-index order. Example: matches at 0, 2 and 5 give a count of
    /// 3; car 5 goes to slot 2, car 2 to slot 1 and car 0 to slot 0.
    /// </summary>
    public AICar[] GetTeamCars(Team team)
    {
        int nC = 0;
        for (int i = (NumCars - 1); (i >= 0); --i)
        {
            if (GetCar(i).Team == team)
                ++nC;
        }
        AICar[] carsF = new AICar[nC];
        for (int i = (NumCars - 1); (i >= 0); --i)
        {
            if (GetCar(i).Team == team)
                carsF[--nC] = GetCar(i);
        }
        return carsF;
    }

    /// <summary>
    /// The returned index is the car's position in the list, and the same number is its bit in the
    /// span and overlap masks.
    /// </summary>
    public int RegisterCar(AICar car)
    {
        int ret = cars.Count;
        cars.Add(car);
        return ret;
    }

    public void UnregisterCar(int carIndex)
    {
        cars[carIndex] = null;
    }

    public void UnregisterAllCars()
    {
        cars.Clear();
    }

    public AICar GetCar(int carIndex)
    {
        return (AICar)cars[carIndex];
    }

    public int NumCars
    {
        get
        {
            return cars.Count;
        }
    }

    public float TrackDistance
    {
        get
        {
            return m_trackDistance;
        }
    }

    public int GetPitLaneStartSpan()
    {
        return pitLaneStartSpan;
    }

    public int GetPitLaneEndSpan()
    {
        return pitLaneEndSpan;
    }

    public int GetPitLaneStartLineSpan()
    {
        return pitLaneStartLineSpan;
    }

    public int NumSpans
    {
        get
        {
            return spans.Count;
        }
    }

    public int NumMainLoopSpans
    {
        get
        {
            return numMainLoopSpans;
        }
    }

    public Span GetSpan(int spanIndex)
    {
        return (Span)spans[spanIndex];
    }

    /// <summary>
    /// Sets the car's bit in the span mask; a uint holds indices 0 to 31.
    /// </summary>
    protected void AddSpanCar(int spanIndex, int carIndex)
    {
        var span = (Span)spans[spanIndex];
        span.Cars |= (1U << carIndex);
        spans[spanIndex] = span;
    }

    public int GetSpanStartTrackPoint(int spanIndex)
    {
        return spans[spanIndex].TrackPoint0;
    }

    public int GetSpanEndTrackPoint(int spanIndex)
    {
        return spans[spanIndex].TrackPoint1;
    }

    public int GetPointFirstSpan(int pointIndex)
    {
        return this.TrackPoints[pointIndex].FirstSpan;
    }

    public uint GetSpanCars(int spanIndex)
    {
        return spans[spanIndex].Cars;
    }

    public float GetSpanRacingLine(int spanIndex)
    {
        return spans[spanIndex].Line;
    }

    /// <summary>
    /// Same as Span.GetPosition but looked up by index; t outside 0..1 extrapolates past the edges.
    /// </summary>
    public Vector3 GetSpanPosition(int spanIndex, float t)
    {
        return spans[spanIndex].Left + t * (spans[spanIndex].Right - spans[spanIndex].Left);
    }

    public Vector2 GetSpanPosition2d(int spanIndex, float t)
    {
        return spans[spanIndex].Left2d + t * (spans[spanIndex].Right2d - spans[spanIndex].Left2d);
    }

    /// <summary>
    /// Fraction along the span from Left2d to Right2d at which pos projects. Dividing by the length
    /// once normalises the direction and dividing again turns metres into a fraction. Example: Left
    /// (0,0), Right (10,0) and pos (4,7) give 0.4.
    /// </summary>
    public float GetTimeOnSpan(int spanIndex, Vector2 pos)
    {
        Span span = (Span)spans[spanIndex];
        float spanLengthInv = 1f / (span.Right2d - span.Left2d).magnitude;
        return Vector2.Dot(pos - span.Left2d, (span.Right2d - span.Left2d) * spanLengthInv) * spanLengthInv;
    }

    /// <summary>
    /// Rotates a 2D vector 90° clockwise, so (1,0) becomes (0,-1).
    /// </summary>
    public static Vector2 Perp2d(Vector2 v)
    {
        return new Vector2(v.y, -v.x);
    }

    public float GetDistanceToSpan(int spanIndex, Vector2 pos)
    {
        return spans[spanIndex].PointDistance(pos);
    }

    /// <summary>
    /// Finds the closest points between two infinite lines as parameters tA and tB along A and B.
    /// It returns false when the lines are parallel or degenerate, judged by denom ≤ 0.00001, which
    /// scales with the squared segment lengths. Callers check 0..1 themselves to confirm the
    /// segments actually cross.
    /// </summary>
    public static bool IntersectLines(Vector3 startA, Vector3 endA, Vector3 startB, Vector3 endB, out float tA, out float tB)
    {
        Vector3 dirA = endA - startA;
        Vector3 dirB = endB - startB;
        Vector3 startVec = startA - startB;

        float dirA2 = Vector3.Dot(dirA, dirA);
        float dirAdirB = Vector3.Dot(dirA, dirB);
        float dirB2 = Vector3.Dot(dirB, dirB);
        float dirAstart = Vector3.Dot(dirA, startVec);
        float dirBstart = Vector3.Dot(dirB, startVec);

        float denom = dirA2 * dirB2 - dirAdirB * dirAdirB;
        if (denom <= 0.00001f)
        {
            tA = 0.0f;
            tB = 0.0f;
            return false;
        }

        // Example: A from (0,0,0) to (2,0,0) and B from (1,-1,0) to (1,1,0) give denom 16, tA 0.5
        // and tB 0.5, meeting at (1,0,0).
        tA = (dirAdirB * dirBstart - dirB2 * dirAstart) / denom;
        tB = (dirA2 * dirBstart - dirAdirB * dirAstart) / denom;
        return true;
    }

    /// <summary>
    /// Compares plain span indices against the point's FirstSpan with no wrap-around, so span 0 and
    /// the last main-loop span count as far apart.
    /// </summary>
    public bool IsSpanWithinRangeOf(int spanIndex, AITrackPoint trackPoint, int inclusiveRange = 1)
    {
        var firstSpanIndex = trackPoint.FirstSpan;
        var delta = Mathf.Abs(firstSpanIndex - spanIndex);
        return delta <= inclusiveRange;
    }

    public void ForfeitRace()
    {
        for (int carIndex = 0; (carIndex < cars.Count); ++carIndex)
        {
            AICar car = (AICar)cars[carIndex];
            if (car != null)
            {
                car.ForfeitRace();
            }
        }
    }

    /// <summary>
    /// Clearing the weather flag holds back overtake commentary until the new race's weather
    /// commentary has played.
    /// </summary>
    public void InitRace()
    {
        m_weatherUpdateDone = false;
        for (int carIndex = 0; (carIndex < cars.Count); ++carIndex)
        {
            AICar car = (AICar)cars[carIndex];
            if (car != null)
            {
                car.InitRace(false, false);
            }
        }
    }

    public void StartRace()
    {
        m_raceTime = 0f;
        m_physTime = 0f;
        for (int carIndex = 0; (carIndex < cars.Count); ++carIndex)
        {
            AICar car = (AICar)cars[carIndex];
            if (car != null)
            {
                car.StartRace();
            }
        }
    }

    /// <summary>
    /// Qualifying always starts dry. Instant mode qualifies everyone at once; otherwise two
    /// coroutines run side by side, starting AI cars 1 second apart and remote players 3.5 seconds
    /// apart, and local players are not started here.
    /// </summary>
    public void StartQualify(bool isInstant)
    {
        Wetness = AITrackWetness.Dry;
        m_raceTime = 0f;
        m_physTime = 0f;

        if (isInstant)
        {
            this.StartCoroutine(this.StartAutoQualify());
        }
        else
        {
            this.StartCoroutine(this.StartQualifyAICars());
            this.StartCoroutine(this.StartQualifyRemotePlayerCars());
        }
    }

    /// <summary>
    /// Player cars switch to auto-qualifying first; after a 0.1 s real-time pause the AI cars
    /// qualify. WaitForSecondsRealtime ignores Time.timeScale.
    /// </summary>
    private IEnumerator StartAutoQualify()
    {
        foreach (AICar car in this.cars)
        {
            if (car != null)
            {
                if (car.Type == ECarType.LocalPlayer || car.Type == ECarType.RemotePlayer)
                {
                    car.SwitchToAutoQualifyingMode();
                    RaceManager.Qualify(car, ETyreType.Soft, this.QualifyingAerodynamicsAI, 0.5f, this.QualifyingGearingAI, 0.5f);
                    car.ShowSprites(false);
                }
            }
        }
        yield return new WaitForSecondsRealtime(0.1f);
        foreach (AICar car in this.cars)
        {
            if (car != null && car.Type == ECarType.AI)
            {
                RaceManager.Qualify(car, ETyreType.Soft, this.QualifyingAerodynamicsAI, 0.5f, this.QualifyingGearingAI, 0.5f);
                car.ShowSprites(false);
            }
        }
    }

    /// <summary>
    /// Waits before each AI car, including the first, so the first AI car starts 1 second after the
    /// call.
    /// </summary>
    private IEnumerator StartQualifyAICars()
    {
        for (int carIndex = 0; carIndex < this.cars.Count; ++carIndex)
        {
            AICar car = this.cars[carIndex];
            if (car != null)
            {
                if (car.Type == ECarType.AI)
                {
                    yield return new WaitForSecondsRealtime(1f);
                    RaceManager.Qualify(car, ETyreType.Soft, this.QualifyingAerodynamicsAI, 0.5f, this.QualifyingGearingAI, 0.5f);

                }
            }
        }
    }

    private IEnumerator StartQualifyRemotePlayerCars()
    {
        for (int carIndex = 0; carIndex < this.cars.Count; ++carIndex)
        {
            AICar car = this.cars[carIndex];
            if (car != null)
            {
                if (car.Type == ECarType.RemotePlayer)
                {
                    yield return new WaitForSecondsRealtime(3.5f);
                    RaceManager.Qualify(car, ETyreType.Soft, this.QualifyingAerodynamicsAI, 0.5f, this.QualifyingGearingAI, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Stopping the coroutines first keeps queued cars from starting after ranks are fixed; forced
    /// ranks then give every car a grid slot before each car is told to stop.
    /// </summary>
    public void StopQualify()
    {
        this.StopAllCoroutines();

        this.UpdateQualifyRanks(true);

        for (int carIndex = 0; (carIndex < this.cars.Count); ++carIndex)
        {
            AICar car = (AICar)this.cars[carIndex];
            if (car != null)
            {
                car.StopQualify(false);
            }
        }
    }

    public void UpdateQualifyRanks(bool force)
    {
        List<int> carIndices = new List<int>();
        for (int carIndex = 0; (carIndex < NumCars); ++carIndex)
        {
            AICar car = GetCar(carIndex);
            if (car != null && car.Type != ECarType.SafetyCar) // leave safety car at 0 so we don't put him on grid
                carIndices.Add(carIndex);
        }
        // Cars that both failed to qualify keep car-index order; otherwise lap times decide, and a
        // missing time counts as 1000 so it sorts last. Example: car A at 80 s and car B with no
        // time give A first.
        carIndices.Sort((int carAIndex, int carBIndex) =>
        {
            AICar carA = GetCar(carAIndex);
            AICar carB = GetCar(carBIndex);

            float carATime = (carA != null && carA.BestQualifyingLapTime > 0f) ? carA.BestQualifyingLapTime : 1000f;
            float carBTime = (carB != null && carB.BestQualifyingLapTime > 0f) ? carB.BestQualifyingLapTime : 1000f;

            if (!carA.DidQualify && !carB.DidQualify)
                return carA.CarIndex.CompareTo(carB.CarIndex);
            else
                return carATime.CompareTo(carBTime);
        });

        // With force, every non-safety car gets a sequential rank; otherwise cars that did not
        // qualify get 99.
        for (int rank = 0; (rank < carIndices.Count); ++rank)
        {
            AICar car = GetCar(carIndices[rank]);
            if (car != null)
            {
                if (force)
                    car.QualifyingRank = rank + 1;
                else
                    car.QualifyingRank = car.DidQualify ? (rank + 1) : 99;
            }
        }
    }

    /// <summary>
    /// Ranks follow car index, including the safety car's slot.
    /// </summary>
    public void FakeQualifyRanks()
    {
        for (int carIndex = 0; (carIndex < this.NumCars); ++carIndex)
        {
            AICar car = this.GetCar(carIndex);
            if (car != null)
            {
                car.QualifyingRank = carIndex + 1;
            }
        }
    }

    /// <summary>
    /// Records where this point's spans begin, then cuts the segment into n = floor(length / 5)
    /// spans, at least one. Spans start at t = 0, 1/n, …, (n−1)/n, so t = 1 belongs to the next
    /// segment. Example: length 23 gives n = 4 and spans at t 0, 0.25, 0.5 and 0.75.
    /// </summary>
    protected void AddSpans(int i0, int i1)
    {
        AITrackPoint pt0 = (AITrackPoint)this.TrackPoints[i0];
        AITrackPoint pt1 = (AITrackPoint)this.TrackPoints[i1];

        pt0.FirstSpan = this.spans.Count;

        Vector3 pos0 = pt0.Position;
        Vector3 pos1 = pt1.Position;
        var length = (pos1 - pos0).magnitude;
        var n = Mathf.Max(1, (int)(length / kSpanSpacing));
        float dt = 1f / n;
        float t = 0f;

        while ((n-- > 0))
        {
            var _spanL = Vector3.Lerp(pt0.PositionLeft, pt1.PositionLeft, t);
            var _spanR = Vector3.Lerp(pt0.PositionRight, pt1.PositionRight, t);

            spans.Add(new Span(_spanL, _spanR, .5f, i0, i1, t));
            t += dt;
        }
    }

    /// <summary>
    /// Circumradius R = abc / (4K), where Heron's formula gives t2 as K squared. When K² is below
    /// 0.001 the points are treated as collinear and 0 is returned. Example: sides 3, 4 and 5 give
    /// s = 6, t2 = 36 and R = 60 / 24 = 2.5.
    /// </summary>
    public static float RadiusOf3Points(Vector2 p0, Vector2 p1, Vector2 p2)
    {
        var a = (p2 - p1).magnitude;
        var b = (p0 - p2).magnitude;
        var c = (p1 - p0).magnitude;
        var s = ((a + b + c) * 0.5f);
        var t2 = s * (s - a) * (s - b) * (s - c);
        if (t2 < 0.001f) // escape 2/3 points being too close to each other
            return 0f;
        var t = Mathf.Sqrt(t2);
        return (a * b * c) / (4f * t);
    }

    /// <summary>
    /// Applies local scale, then rotation, then position to each point's edges, then resets the
    /// transform to identity so a second call does not transform the points again. Only the local
    /// transform is used, not any parent's.
    /// </summary>
    public void ApplyTransform()
    {
        var pos = this.gameObject.transform.localPosition;
        var scale = this.gameObject.transform.localScale;
        var rot = this.gameObject.transform.localRotation;
        foreach (AITrackPoint trackPoint in this.TrackPoints)
        {
            var left = trackPoint.PositionLeft;
            left.x *= scale.x;
            left.y *= scale.y;
            left.z *= scale.z;
            trackPoint.PositionLeft = (rot * left) + pos;
            var right = trackPoint.PositionRight;
            right.x *= scale.x;
            right.y *= scale.y;
            right.z *= scale.z;
            trackPoint.PositionRight = (rot * right) + pos;
        }
        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localScale = new Vector3(1, 1, 1);
        this.gameObject.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Rebuilds every span from scratch and has to run before anything queries spans. It cuts
    /// main-loop spans, then sums distances, snaps racing and outer lines and computes radii over
    /// those spans alone, and finally appends and re-measures the pit-lane spans.
    /// </summary>
    public void Bake()
    {
        int numMainPoints = this.NumMainLoopPoints;

        this.pitLaneStartSpan = -1;
        this.pitLaneEndSpan = -1;
        this.pitLaneStartLineSpan = -1;

        // Generate a set of spans
        this.spans.Clear();
        for (int i1 = 0; (i1 < numMainPoints); ++i1)
        {
            // The modulo joins the last main point back to point 0, closing the loop.
            int i2 = (i1 + 1) % numMainPoints;
            // Reading spans.Count before AddSpans gives the index of the first span cut from the
            // PitStart or PitEnd point.
            if (this.pitLaneStartSpan < 0 && this.TrackPoints[i1].Type == AITrackPoint.EType.PitStart)
                this.pitLaneStartSpan = this.spans.Count;
            else if (this.pitLaneEndSpan < 0 && this.TrackPoints[i1].Type == AITrackPoint.EType.PitEnd)
                this.pitLaneEndSpan = this.spans.Count;
            this.AddSpans(i1, i2);
        }
        this.numMainLoopSpans = this.spans.Count;

        // Setup distance
        float dist = 0.0f;
        // Span 0 keeps Distance 0; each later span adds the gap between its centre and the
        // previous span's centre.
        for (int si = 1; (si < this.numMainLoopSpans); ++si)
        {
            Span curr = (Span)this.spans[si];
            dist += (curr.GetPosition(0.5f) - ((Span)this.spans[si - 1]).GetPosition(0.5f)).magnitude;
            curr.Distance = dist;
            this.spans[si] = curr;
        }
        // The lap length adds the closing gap from the last span back to span 0. Example: three
        // spans 5 apart, with 5 back to the first, give 10 for the last span and 15 for the lap.
        this.m_trackDistance = dist + (((Span)this.spans[numMainLoopSpans - 1]).GetPosition(0.5f) - ((Span)this.spans[0]).GetPosition(0.5f)).magnitude;

        // Snap to racing line
        // (ray cast to find the closest line-segment intersection from all spans towards all sections of the racing line)
        if (RacingLineSpline)
        {
            RacingLineSpline.Setup();
            for (int si = 0; (si < this.spans.Count); ++si)
            {
                Span currSpan = (Span)this.spans[si];

                Vector3 lastPt = RacingLineSpline.GetSplinePoint(0f, false);
                // The spline is sampled in spans.Count equal chords, and each span is tested
                // against chords in order until the first one whose segment really crosses it. The
                // limit Dist + incIn lets the last chord reach the spline's end. A span with no
                // crossing keeps Line at 0.5.
                float incIn = RacingLineSpline.Dist / ((float)this.spans.Count);
                for (float dt = incIn; (dt < (RacingLineSpline.Dist + incIn)); dt += incIn)
                {
                    Vector3 nextPt = RacingLineSpline.GetSplinePoint(dt, false);
                    float ta, tb;
                    if (AITrack.IntersectLines(lastPt, nextPt, currSpan.Left, currSpan.Right, out ta, out tb))
                    {
                        if ((tb >= 0) && (tb <= 1) && (ta >= 0) && (ta <= 1))
                        {
                            // A half-width of 1.2 keeps the line at least 1.2 units inside either
                            // edge.
                            currSpan.Line = currSpan.ClampLine(tb, 1.2f);
                            this.spans[si] = currSpan;
                            break;
                        }
                    }
                    lastPt = nextPt;
                }
            }
        }

        // Find radius for each span
        Vector2 pt0 = this.GetSpanPosition2d(this.spans.Count - 1, ((Span)this.spans[this.spans.Count - 1]).Line);
        Vector2 pt1 = this.GetSpanPosition2d(0, ((Span)this.spans[0]).Line);
        for (int si = 0; (si < this.spans.Count); ++si)
        {
            int si1 = (si + 1) % this.spans.Count;
            Vector2 pt2 = this.GetSpanPosition2d(si1, ((Span)this.spans[si1]).Line);
            float radius = AITrack.RadiusOf3Points(pt0, pt1, pt2);
            Span span = (Span)this.spans[si];
            span.Radius = radius;
            this.spans[si] = span;

            // Next
            pt0 = pt1;
            pt1 = pt2;
        }

        // Snap to outer line
        if (this.OuterLineSpline)
        {
            // Same snapping and radius pass as for the racing line. Without an OuterLineSpline,
            // OuterLine stays at the centre and OuterRadius at 0.
            this.OuterLineSpline.Setup();
            for (int si = 0; (si < this.spans.Count); ++si)
            {
                Span currSpan = (Span)this.spans[si];

                Vector3 lastPt = this.OuterLineSpline.GetSplinePoint(0f, false);
                float incIn = OuterLineSpline.Dist / ((float)this.spans.Count);
                for (float dt = incIn; (dt < (OuterLineSpline.Dist + incIn)); dt += incIn)
                {
                    Vector3 nextPt = OuterLineSpline.GetSplinePoint(dt, false);
                    float ta, tb;
                    if (AITrack.IntersectLines(lastPt, nextPt, currSpan.Left, currSpan.Right, out ta, out tb))
                    {
                        if ((tb >= 0) && (tb <= 1) && (ta >= 0) && (ta <= 1))
                        {
                            currSpan.OuterLine = currSpan.ClampLine(tb, 1.2f);
                            this.spans[si] = currSpan;
                            break;
                        }
                    }
                    lastPt = nextPt;
                }
            }

            // Find outer radius for each span
            Vector2 pto0 = this.GetSpanPosition2d(this.spans.Count - 1, ((Span)this.spans[this.spans.Count - 1]).OuterLine);
            Vector2 pto1 = this.GetSpanPosition2d(0, ((Span)this.spans[0]).OuterLine);
            for (int si = 0; (si < this.spans.Count); ++si)
            {
                int si1 = (si + 1) % this.spans.Count;
                Vector2 pto2 = this.GetSpanPosition2d(si1, ((Span)this.spans[si1]).OuterLine);
                float radius = AITrack.RadiusOf3Points(pto0, pto1, pto2);
                Span span = (Span)this.spans[si];
                span.OuterRadius = radius;
                this.spans[si] = span;

                // Next
                pto0 = pto1;
                pto1 = pto2;
            }
        }

        // Setup pit lane specific stuff
        if ((this.pitLaneStartSpan >= 0) && (this.pitLaneEndSpan >= 0))
        {
            // Before the pit exit line it tries to keep the lateral distance constant between the main track and the pit-lane
            // After the pit exit it tries to attach in such a way that pit entry line -> pit exit line the ranges from 0 .. TrackDistance and then attaches at the end of the track in a uniform way
            // Find the entry and exit line in the pit lane
            int pip = PitStartPoint;
            // Pit spans are chained from the main-loop PitStart point through each pit point in
            // order. The start line span is recorded when the segment's starting point is the
            // PitLaneStartLine.
            for (int pi1 = numMainPoints; (pi1 < this.TrackPoints.Count); ++pi1)
            {
                if ((this.pitLaneStartLineSpan < 0) && ((this.TrackPoints[pip].Type == AITrackPoint.EType.PitLaneStartLine)))
                    this.pitLaneStartLineSpan = this.spans.Count;
                this.AddSpans(pip, pi1);
                pip = pi1;
            }
            // The last segment runs from the final pit point back to the main-loop PitEnd point.
            this.AddSpans(pip, PitEndPoint);
            // Fallback: the middle pit span. Example: 100 main spans and 140 in total give (100 +
            // 140) >> 1 = 120.
            if (this.pitLaneStartLineSpan < 0)
                this.pitLaneStartLineSpan = (numMainLoopSpans + this.spans.Count) >> 1;

            // Adjust the distances
            float d0 = ((Span)this.spans[pitLaneStartSpan]).Distance;       // distance around the track at pit start
            float d1 = ((Span)this.spans[pitLaneEndSpan]).Distance;         // distance around the track at pit end

            // Vector that goes from the pit entry to the pit exit
            Vector3 pit0 = ((Span)this.spans[pitLaneStartSpan]).GetPosition(0.5f);
            Vector3 pit1 = ((Span)this.spans[pitLaneStartLineSpan]).GetPosition(0.5f);
            Vector3 pit2 = ((Span)this.spans[pitLaneEndSpan]).GetPosition(0.5f);
            // Progress through the pit lane is measured by projecting each span centre onto the
            // straight direction from pit entry to pit exit.
            var d = pit2 - pit0;
            var pitDir = d.normalized;
            var pitinvPw = 1f / (pit1 - pit0).magnitude;

            // Adjust pit lane before the pit lane exit line
            for (int si = numMainLoopSpans; (si < pitLaneStartLineSpan); ++si)
            {
                Span curr = (Span)this.spans[si];
                var pCenter = curr.GetPosition(0.5f);
                float pw = Mathf.Clamp(Vector3.Dot(pCenter - pit0, pitDir) * pitinvPw, 0, 1);

                curr.Distance = Mathf.Lerp(d0, m_trackDistance, pw);
                this.spans[si] = curr;
            }

            // Adjust the remainder
            pitinvPw = 1f / (pit2 - pit1).magnitude;
            for (int si = this.pitLaneStartLineSpan; (si < this.spans.Count); ++si)
            {
                Span curr = (Span)this.spans[si];
                var pCenter = curr.GetPosition(0.5f);
                var pw = Mathf.Clamp(Vector3.Dot(pCenter - pit1, pitDir) * pitinvPw, 0f, 1f);
                curr.Distance = d1 * pw;
                this.spans[si] = curr;
            }
        }
    }

    /// <summary>
    /// Clears every span mask, then marks the four spans around each car (two behind, two ahead)
    /// with that car's bit. Null slots are skipped, and the car's span indices have to be valid.
    /// </summary>
    protected void UpdateTouchedSpans()
    {
        // Reset spans
        for (int i0 = 0; (i0 < this.spans.Count); ++i0)
        {
            Span span = (Span)this.spans[i0];
            span.Cars = 0U;
            spans[i0] = span;
        }

        // For each car add a set of spans that it's currently on
        for (int carIndex = 0; (carIndex < this.cars.Count); ++carIndex)
        {
            AICar car = (AICar)this.cars[carIndex];
            if (car == null)
                continue;

            this.AddSpanCar(car.PrevPrevSpan, carIndex);
            this.AddSpanCar(car.PrevSpan, carIndex);
            this.AddSpanCar(car.NextSpan, carIndex);
            this.AddSpanCar(car.NextNextSpan, carIndex);
        }
    }

    /// <summary>
    /// Saves each car's rank before updating it, so this reads RaceRank on every slot and needs all
    /// slots filled. After team scoring, overtake commentary is considered only once the weather
    /// commentary is done and outside RaceManager.IsFTUE.
    /// </summary>
    public void RaceRankUpdate()
    {
        this.oldRaceRanks.Clear();
        for (int carIndex = 0; (carIndex < this.cars.Count); ++carIndex)
        {
            AICar car = (AICar)this.cars[carIndex];
            this.oldRaceRanks.Add(car.RaceRank);
            car.UpdateRaceRank();
        }

        this.updateTeamRankings();

        if (this.m_weatherUpdateDone && !RaceManager.IsFTUE)
        {
            for (int carIndex = 0; (carIndex < this.cars.Count); ++carIndex)
            {
                AICar car = (AICar)this.cars[carIndex];
                // A player car whose rank number dropped has gained places. Each of the rival
                // player's two cars (slots 0 and 1) is checked for having been ahead before and
                // behind now, and only the first match is announced.
                if (this.oldRaceRanks[carIndex] > car.RaceRank)
                {
                    if (car.Type == ECarType.LocalPlayer || car.Type == ECarType.RemotePlayer)
                    {
                        ECarType enemyType = (car.Type == ECarType.LocalPlayer) ? ECarType.RemotePlayer : ECarType.LocalPlayer;
                        string carName = (car.Type == ECarType.LocalPlayer) ? RaceManager.LocalPlayerName : RaceManager.RemotePlayerName;
                        string enemyName = (car.Type == ECarType.LocalPlayer) ? RaceManager.RemotePlayerName : RaceManager.LocalPlayerName;

                        int enemyIndex = RaceManager.GetPlayerCarIndex(enemyType, 0);
                        if ((this.oldRaceRanks[enemyIndex] < this.oldRaceRanks[carIndex]) && (this.cars[enemyIndex].RaceRank > car.RaceRank))
                        {
                            RaceManager.Commentary.PlayCommentary(ECommentId.Overtake, car.DriverName, carName, this.cars[enemyIndex].DriverName, enemyName);
                        }
                        else
                        {
                            enemyIndex = RaceManager.GetPlayerCarIndex(enemyType, 1);
                            if ((this.oldRaceRanks[enemyIndex] < this.oldRaceRanks[carIndex]) && (this.cars[enemyIndex].RaceRank > car.RaceRank))
                            {
                                RaceManager.Commentary.PlayCommentary(ECommentId.Overtake, car.DriverName, carName, this.cars[enemyIndex].DriverName, enemyName);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Thresholds: above 0.5 is Wet, above 0 up to 0.5 is Damp, and 0 or below is Dry. Example:
    /// exactly 0.5 gives Damp.
    /// </summary>
    public void UpdateWetness()
    {
        float wetness = RaceManager.TrackWetness;
        if (wetness > 0.5f)
        {
            Wetness = AITrackWetness.Wet;
        }
        else if (wetness > 0f)
        {
            Wetness = AITrackWetness.Damp;
        }
        else
        {
            Wetness = AITrackWetness.Dry;
        }
    }

    /// <summary>
    /// Race mode plays the weather commentary once, when race time first crosses 15 seconds. It
    /// refreshes span masks and wetness before any car updates, so obstacle checks see this frame's
    /// occupancy. Qualifying mode updates only cars on a qualifying lap, following the solo-car
    /// rule.
    /// </summary>
    public void RaceUpdate(float dt, bool qualifying, bool updateTransforms)
    {
        float prevRaceTime = m_raceTime;
        m_raceTime += dt;

        if (!qualifying)
        {
            if ((m_raceTime > 15f) && (prevRaceTime <= 15f))
            {
                float timeToRainChange = RaceManager.TimeToNextRain;
                // Worst-case remaining time is car 0's laps left times its best qualifying lap;
                // rain due sooner than that is announced as predicted.
                float remainingWorseCaseRaceTime = this.cars[0].RemainingRaceLaps * this.cars[0].BestQualifyingLapTime;
                if (timeToRainChange <= 0f)
                {
                    RaceManager.Commentary.PlayCommentary(ECommentId.Weather_FirstLap_Raining, RaceManager.TrackData.GrandPrixName);
                }
                else if (timeToRainChange < remainingWorseCaseRaceTime)
                {
                    RaceManager.Commentary.PlayCommentary(ECommentId.Weather_FirstLap_RainPredicted, RaceManager.TrackData.GrandPrixName, RaceManager.PercentageChanceOfRain.ToString("0"));
                }
                else
                {
                    RaceManager.Commentary.PlayCommentary(ECommentId.Weather_FirstLap_Sunny, RaceManager.TrackData.GrandPrixName);
                }
                this.m_weatherUpdateDone = true;
            }

            this.UpdateTouchedSpans();
            this.UpdateWetness();
        }

        for (int carIndex = 0; (carIndex < this.cars.Count); ++carIndex)
        {
            AICar car = (AICar)this.cars[carIndex];
            if (car == null)
                continue;

            if (!qualifying)
            {
                car.UpdateObstacles();
                car.AvoidObstacles(dt);
                car.RaceUpdate(dt, false);

                if (updateTransforms)
                {
                    car.UpdateTransforms(dt);
                }
            }
            else
            {
                if (car.IsOnQualifyingLap)
                {
                    if ((this.m_soloSimulatedCar == null) || ((car == this.m_soloSimulatedCar) && !car.DidQualify))
                    {
                        car.RaceUpdate(dt, true);
                    }

                    if (updateTransforms)
                    {
                        car.UpdateTransformsQualifying(dt);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fixed-step accumulator: dt 0.05 runs two 0.02 steps and carries 0.01 forward. Within each
    /// step a car runs UpdatePhysicsA, then in a race track and car collisions, then
    /// UpdatePhysicsB.
    /// </summary>
    public void RaceFixedUpdate(float dt, bool qualifying)
    {
        const float StepSize = 0.02f;

        m_physTime += dt;

        // Run all simulation through all cars
        while (m_physTime >= StepSize)
        {
            m_physTime -= StepSize;
            for (int carIndex = 0; (carIndex < this.cars.Count); ++carIndex)
            {
                AICar car = (AICar)this.cars[carIndex];
                if ((car == null) || (qualifying && !car.IsOnQualifyingLap))
                    continue;

                if ((this.m_soloSimulatedCar != null) && (car != this.m_soloSimulatedCar) && !car.DidQualify)
                    continue;

                car.UpdatePhysicsA(StepSize);

                if (!qualifying)
                {
                    car.CollideWithTrack();

                    int carIndex2 = carIndex + 1;
                    // Shifting out the bits up to and including this car's index leaves only
                    // higher-indexed cars, so each pair collides once per step. Example: car 1
                    // with mask 0b10110 shifts to 0b101 and collides with cars 2 and 4.
                    uint carBInd = (car.GetOverlapCars()) >> carIndex2;
                    while (carBInd != 0)
                    {
                        if ((carBInd & 1) != 0)
                        {
                            AICar car2 = (AICar)this.cars[carIndex2];
                            car.CollideWithCar(car2);
                        }

                        // Shift along one and repeat
                        carBInd >>= 1;
                        ++carIndex2;
                    }
                }

                // Finish the simulation
                car.UpdatePhysicsB(StepSize);
            }
        }
    }

    /// <summary>
    /// Counts points of one type; ImportFromMeshes uses it to tell whether a type still needs
    /// assigning.
    /// </summary>
    private int NumPointsOfType(List<AITrackPoint> points, AITrackPoint.EType type)
    {
        var count = 0;
        foreach (var point in points)
        {
            if (point.Type == type)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Builds a new point list from the two mesh importers and fails with a logged error if an
    /// importer is missing or yields no points. It types the points, copies data from old points
    /// within 10 units, fills in missing key types and replaces TrackPoints only at the end.
    /// </summary>
    public bool ImportFromMeshes()
    {
        if (MeshTrackTrack == null)
        {
            Debug.LogError("No Track importer set", this);
            return false;
        }
        if (MeshTrackPitLane == null)
        {
            Debug.LogError("No Pit Lane importer set", this);
            return false;
        }

        this.MeshTrackTrack.Process();
        this.MeshTrackPitLane.Process();

        var track = MeshTrackTrack.ConvertToAITrackPoints();
        var pitLane = MeshTrackPitLane.ConvertToAITrackPoints();

        if (track == null || track.Count == 0)
        {
            Debug.LogError("Track doesn't contain any points, please set it up before creating an AI track", MeshTrackTrack);
            return false;
        }
        if (pitLane == null || pitLane.Count == 0)
        {
            Debug.LogError("Pit Lane doesn't contain any points, please set it up before creating an AI track", MeshTrackPitLane);
            return false;
        }

        for (var i = 0; i < track.Count; i++)
        {
            // Example with 5 track points: 0 StartLine, 1 and 2 Normal, 3 PitStart, 4 PitEnd.
            var type = i == 0
                ? AITrackPoint.EType.StartLine
                : i == track.Count - 1
                    ? AITrackPoint.EType.PitEnd
                    : (i == track.Count - 2
                        ? AITrackPoint.EType.PitStart
                        : AITrackPoint.EType.Normal);
            track[i].Type = type;
        }

        for (var i = 0; i < pitLane.Count; i++)
        {
            pitLane[i].Type = AITrackPoint.EType.PitLaneFast;
        }

        var points = new List<AITrackPoint>(track.Count + pitLane.Count);
        points.AddRange(track);
        points.AddRange(pitLane);

        // attempt to match old track data to the new points list
        // any old data that isn't copied over will need to be handled manually
        var copyCount = 0;
        // Matches against the old TrackPoints, which are still in place until the final
        // assignment; copyCount counts the points that found a match.
        for (int i = 0; i < points.Count; i++)
        {
            var match = this.GetClosestPoint(this.TrackPoints, points[i]);
            if (match != null)
            {
                points[i].CopyInfoFrom(match);
                copyCount++;
            }
        }

        // can't detect the start line type so let's try our best to guess it
        if (NumPointsOfType(points, AITrackPoint.EType.PitLaneStartLine) == 0)
        {
            // The pit point nearest the start line point becomes the pit lane start line, with no
            // distance limit.
            var pitStartLine = this.GetClosestPoint(points, points[0], AITrackPoint.EType.PitLaneFast, float.MaxValue);
            if (pitStartLine != null)
            {
                pitStartLine.Type = AITrackPoint.EType.PitLaneStartLine;
                Debug.Log("No Pit Lane Start Line found, setting one automatically...");
            }
        }

        // can't detect pit start type in these tracks, take roughly just before the merging point
        if (NumPointsOfType(points, AITrackPoint.EType.PitStart) == 0)
        {
            // The Normal point nearest the pit lane's first point is found, and the point two
            // before it becomes PitStart; that match has to be at least the third point.
            var startPitPt = this.GetClosestPoint(points, pitLane[0], AITrackPoint.EType.Normal, float.MaxValue);
            if (startPitPt != null)
            {
                var index = points.IndexOf(startPitPt);
                points[index - 2].Type = AITrackPoint.EType.PitStart;
                Debug.Log("No Pit Start found, setting one automatically...");
            }
        }
        // can't detect pit end type in these tracks, take roughly just after the merging point
        if (NumPointsOfType(points, AITrackPoint.EType.PitEnd) == 0)
        {
            // The point two after the Normal point nearest the pit lane's last point becomes
            // PitEnd, so that match needs two points after it.
            var endPitPt = this.GetClosestPoint(points, pitLane[pitLane.Count - 1], AITrackPoint.EType.Normal, float.MaxValue);
            if (endPitPt != null)
            {
                var index = points.IndexOf(endPitPt);
                points[index + 2].Type = AITrackPoint.EType.PitEnd;
                Debug.Log("No Pit End found, setting one automatically...");
            }
        }

        // find out pitlane start line index for setting pit markers
        int pitLaneStart = -1;
        for (var i = 0; i < points.Count; i++)
        {
            AITrackPoint point = points[i];
            if (point.Type == AITrackPoint.EType.PitLaneStartLine)
            {
                pitLaneStart = i;
                break;
            }
        }

        // only when no track points exist yet
        if (TrackPoints.Count == 0 && pitLaneStart != -1)
        {
            // Setting pit pads
            if (NumPointsOfType(points, AITrackPoint.EType.PitSafety) == 0)
                points[pitLaneStart - 1].Type = AITrackPoint.EType.PitSafety;

            if (NumPointsOfType(points, AITrackPoint.EType.PitPlayer1) == 0)
                points[pitLaneStart - 2].Type = AITrackPoint.EType.PitPlayer1;

            if (NumPointsOfType(points, AITrackPoint.EType.PitPlayer2) == 0)
                points[pitLaneStart - 3].Type = AITrackPoint.EType.PitPlayer2;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam1) == 0)
                points[pitLaneStart - 4].Type = AITrackPoint.EType.PitTeam1;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam2) == 0)
                points[pitLaneStart - 5].Type = AITrackPoint.EType.PitTeam2;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam3) == 0)
                points[pitLaneStart - 6].Type = AITrackPoint.EType.PitTeam3;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam4) == 0)
                points[pitLaneStart - 7].Type = AITrackPoint.EType.PitTeam4;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam5) == 0)
                points[pitLaneStart - 8].Type = AITrackPoint.EType.PitTeam5;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam6) == 0)
                points[pitLaneStart - 9].Type = AITrackPoint.EType.PitTeam6;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam7) == 0)
                points[pitLaneStart - 10].Type = AITrackPoint.EType.PitTeam7;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam8) == 0)
                points[pitLaneStart - 11].Type = AITrackPoint.EType.PitTeam8;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam9) == 0)
                points[pitLaneStart - 12].Type = AITrackPoint.EType.PitTeam9;

            if (NumPointsOfType(points, AITrackPoint.EType.PitTeam10) == 0)
                points[pitLaneStart - 13].Type = AITrackPoint.EType.PitTeam10;
        }

        // Tops up to two StartSector points. A missing one is placed at the first Normal point at
        // or after track.Count / 3 × (i + 1) − 1. Example: 30 track points give start indices 9
        // and 19, and with one sector already present only index 9 is used.
        var numStartSectorsFound = NumPointsOfType(points, AITrackPoint.EType.StartSector);
        var startSectorsLeft = 2 - numStartSectorsFound;
        for (var i = 0; i < startSectorsLeft; i++)
        {
            var index = track.Count / 3 * (i + 1) - 1;
            for (var j = index; j < track.Count; j++)
            {
                if (points[j].Type == AITrackPoint.EType.Normal)
                {
                    points[j].Type = AITrackPoint.EType.StartSector;
                    break;
                }
            }
        }

        TrackPoints = points;

        UnityEngine.Debug.LogFormat("Successfully imported {0} points! Found matching points for {1}.", TrackPoints.Count, copyCount);
        return true;
    }

    /// <summary>
    /// Linear search for the point strictly closer than the threshold and nearest to the given
    /// point, optionally limited to one type. Returns null when none qualifies, and the earlier
    /// point wins a tie.
    /// </summary>
    private AITrackPoint GetClosestPoint(List<AITrackPoint> points, AITrackPoint point, AITrackPoint.EType? typeFilter = null, float distanceThreshold = kMatchPointDistanceThreshold)
    {
        var pos = point.Position;

        AITrackPoint closest = null;
        float min = float.MaxValue;

        for (int i = 0; i < points.Count; i++)
        {
            if (typeFilter.HasValue && typeFilter.Value != points[i].Type)
                continue;

            var distance = Vector3.Distance(points[i].Position, pos);
            if (distance < distanceThreshold && distance < min)
            {
                closest = points[i];
                min = distance;
            }
        }
        return closest;
    }
}
