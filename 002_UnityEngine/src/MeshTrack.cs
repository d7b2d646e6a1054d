/*
 * Converts a vertex-coloured track mesh into an ordered list of paired left/right edge points,
 * adds run-off widths taken from an optional second coloured mesh, and can export the points as
 * world-space AI track points. Process reads the track mesh colours to split edge vertices and
 * removes near-duplicates. It then rotates each edge list to its marked start vertex, orders each
 * list as a path by greedy nearest-neighbour with a heading tie-break, pairs the lists by index,
 * and calls ProcessRunoffs. The inspector thresholds are copied into static fields at the start of
 * Process because the static angle comparer reads them, so those values are shared by every
 * instance. MeshTrackPoints is replaced only once every check in Process passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshTrack : MonoBehaviour
{
    /// <summary>
    /// Distance below which two track vertices count as the same point; it is used both for
    /// duplicate removal and for finding the start vertices after it.
    /// </summary>
    public const float kVerticesComparisonThreshold = 0.05f;

    /// <summary>
    /// Surface kinds a run-off vertex can be classified as; each kind maps to one left and one
    /// right width field in TrackPoint.
    /// </summary>
    public enum ETrackRunoffType
    {
        Kerb = 0,
        Grass,
        Gravel,
        Tarmac,
    }

    public enum ETrackPointType
    {
        Left = 0,
        Mid,
        Right,
    }

    /// <summary>
    /// One cross-section of the track: two edge positions in the track mesh's local space plus, for
    /// each side, the distance from that edge to the matched run-off vertex of each surface kind.
    /// </summary>
    [Serializable]
    public class TrackPoint
    {
        public Vector3 Left;
        public Vector3 Right;

        public float KerbLeft;
        public float TarmacLeft;
        public float GravelLeft;
        public float GrassLeft;

        public float KerbRight;
        public float GravelRight;
        public float TarmacRight;
        public float GrassRight;

        public Vector3 Direction
        {
            get
            {
                return (Right - Left).normalized;
            }
        }

        /// <summary>
        /// Writes one of the eight width fields; an enum value outside the four kinds is ignored.
        /// </summary>
        public void SetRunoff(ETrackRunoffType type, bool isLeft, float value)
        {
            switch (type)
            {
                case ETrackRunoffType.Grass:
                    if (isLeft)
                        GrassLeft = value;
                    else
                        GrassRight = value;
                    break;

                case ETrackRunoffType.Gravel:
                    if (isLeft)
                        GravelLeft = value;
                    else
                        GravelRight = value;
                    break;

                case ETrackRunoffType.Kerb:
                    if (isLeft)
                        KerbLeft = value;
                    else
                        KerbRight = value;
                    break;

                case ETrackRunoffType.Tarmac:
                    if (isLeft)
                        TarmacLeft = value;
                    else
                        TarmacRight = value;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the same field SetRunoff writes; an enum value outside the four kinds yields 0.
        /// </summary>
        public float GetRunoff(ETrackRunoffType type, bool isLeft)
        {
            switch (type)
            {
                case ETrackRunoffType.Grass:
                    return isLeft ? GrassLeft : GrassRight;

                case ETrackRunoffType.Gravel:
                    return isLeft ? GravelLeft : GravelRight;

                case ETrackRunoffType.Kerb:
                    return isLeft ? KerbLeft : KerbRight;

                case ETrackRunoffType.Tarmac:
                    return isLeft ? TarmacLeft : TarmacRight;

                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Left and Right move by offset along Direction, so a positive offset moves the left edge
        /// inwards and the right edge outwards: Left (0,0,0), Right (10,0,0) and offset 1 give
        /// (1,0,0) and (11,0,0). Mid is the plain midpoint and ignores offset; any other value
        /// yields the origin.
        /// </summary>
        public Vector3 GetPoint(ETrackPointType type, float offset = 0f)
        {
            switch (type)
            {
                case ETrackPointType.Left:
                    return Left + Direction * offset;

                case ETrackPointType.Mid:
                    return Vector3.Lerp(Left, Right, 0.5f);

                case ETrackPointType.Right:
                    return Right + Direction * offset;

                default:
                    break;
            }

            return Vector3.zero;
        }
    }

    /// <summary>
    /// Mesh whose vertex colours mark the two track edges; its transform also places exported
    /// points in world space.
    /// </summary>
    public MeshFilter TrackMeshFilter;
    /// <summary>
    /// Optional mesh whose vertex colours mark run-off surfaces; ProcessRunoffs does nothing when
    /// this is unset.
    /// </summary>
    public MeshFilter RunOffMeshFilter;

    /// <summary>
    /// Marker colours compared with RoundColor output. Both sides pass through the same
    /// float-to-byte conversion and carry alpha 1, and every channel here is a multiple of 0.1, so
    /// exact equality matches. The Start variants are half-intensity and still count as edge
    /// vertices.
    /// </summary>
    public static Color32 kColorLeft = new Color(0f / 255, 0f / 255, 255f / 255);
    public static Color32 kColorLeftStart = new Color(0f, 0f, 0.5f);
    public static Color32 kColorRight = new Color(255f / 255, 0f / 255, 0f / 255);
    public static Color32 kColorRightStart = new Color(0.5f, 0f, 0f);

    public static Color32 kColorKerb = new Color(1f, 0.5f, 0f);
    public static Color32 kColorGrass = new Color(0f / 255, 255f / 255, 0f / 255);
    public static Color32 kColorGravel = new Color(255f / 255, 255f / 255, 0f / 255);
    public static Color32 kColorTarmac = new Color(0.5f, 0.5f, 0.5f);

    [Tooltip("Adjust the Left spline offset")]
    public float LeftOffset = 0f;
    [Tooltip("Adjust the Right spline offset")]
    public float RightOffset = 0f;
    /// <summary>
    /// When set, Process reverses the final point order but keeps the start point first; Clear
    /// resets it.
    /// </summary>
    [HideInInspector]
    public bool IsTrackFlipped;

    [Header("Importer Tweaks")]
    [Tooltip("Tweak when getting undesired results (lanes aren't constructed correctly)")]
    public int NumClosestPointsToCheck = 1;
    /// <summary>
    /// Radians; see SortByAngle for how this and DistanceThreshold decide between heading and
    /// distance.
    /// </summary>
    [Tooltip("Tweak when getting undesired results (lanes aren't constructed correctly)")]
    [Range(0f, Mathf.PI * 2f)]
    public float AngleThreshold = 0.2f;
    [Tooltip("Tweak when getting undesired results (lanes aren't constructed correctly)")]
    public float DistanceThreshold = 10f;
    /// <summary>
    /// Static copies read by the static SortByAngle comparer; Process overwrites them from the
    /// inspector values before sorting.
    /// </summary>
    private static float kAngleThreshold = 0.2f;
    private static float kDistanceThreshold = 10f;

    private static Vector3 kRunoffGizmosOffset = Vector3.up * 0.5f;

    /// <summary>
    /// Result of Process, ordered along the track starting at the start markers.
    /// </summary>
    public List<TrackPoint> MeshTrackPoints = new List<TrackPoint>();

    /// <summary>
    /// Deduplicated edge vertices in mesh order, taken before rotation and path sorting.
    /// </summary>
    [HideInInspector]
    public List<Vector3> Left = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> Right = new List<Vector3>();

    /// <summary>
    /// Each point is offset along its Direction and then transformed from the track mesh's local
    /// space to world space. Widths are copied unchanged: Tarmac goes to asphalt, and Grass, which
    /// ProcessRunoffs has set to the widest of the four widths, goes to run-off.
    /// </summary>
    public List<AITrackPoint> ConvertToAITrackPoints()
    {
        var points = new List<AITrackPoint>(MeshTrackPoints.Count);

        foreach (var point in MeshTrackPoints)
        {
            var conv = new AITrackPoint();

            conv.PositionLeft = TrackMeshFilter.transform.TransformPoint(point.GetPoint(ETrackPointType.Left, LeftOffset));
            conv.PositionRight = TrackMeshFilter.transform.TransformPoint(point.GetPoint(ETrackPointType.Right, RightOffset));

            conv.KerbWidthLeft = point.KerbLeft;
            conv.KerbWidthRight = point.KerbRight;

            conv.GravelWidthLeft = point.GravelLeft;
            conv.GravelWidthRight = point.GravelRight;

            conv.AsphaltWidthLeft = point.TarmacLeft;
            conv.AsphaltWidthRight = point.TarmacRight;

            conv.RunOffWidthLeft = point.GrassLeft;
            conv.RunOffWidthRight = point.GrassRight;

            points.Add(conv);
        }

        return points;
    }

    /// <summary>
    /// Resets the results and the flip flag; the inspector tweaks and offsets are kept.
    /// </summary>
    public void Clear()
    {
        MeshTrackPoints.Clear();
        Left.Clear();
        Right.Clear();
        IsTrackFlipped = false;
    }

    /// <summary>
    /// The track mesh must carry vertex colours and contain at least one vertex of each start
    /// colour. Any failed check logs a warning and returns, which leaves the previous
    /// MeshTrackPoints untouched.
    /// </summary>
    public void Process()
    {
        var mesh = TrackMeshFilter.sharedMesh;
        var vertices = mesh.vertices;
        var colors = mesh.colors32;
        var vertexCount = mesh.vertexCount;

        var points = new List<TrackPoint>();

        var leftIndexes = new List<int>();
        var rightIndexes = new List<int>();
        var leftVertices = new List<Vector3>();
        var rightVertices = new List<Vector3>();

        var foundStarts = false;
        var foundEnds = false;

        Vector3 leftStartPos = Vector3.zero, rightStartPos = Vector3.zero;

        var leftStart = -1;
        var rightStart = -1;

        kAngleThreshold = AngleThreshold;
        kDistanceThreshold = DistanceThreshold;

        Debug.LogFormat("Splitting vertices by colour...");

        for (var i = 0; i < vertexCount; i++)
        {
            var color = RoundColor(colors[i]);

            // A start-coloured vertex is also collected as an edge vertex, so it stays in the
            // lists that get sorted.
            if (color.Equals(kColorLeft) || color.Equals(kColorLeftStart))
            {
                leftIndexes.Add(i);
            }
            else if (color.Equals(kColorRight) || color.Equals(kColorRightStart))
            {
                rightIndexes.Add(i);
            }

            // Only the first vertex of each start colour is recorded; any later ones are treated
            // as ordinary edge vertices.
            if (!foundStarts && color.Equals(kColorLeftStart))
            {
                foundStarts = true;
                leftStartPos = vertices[i];
            }

            if (!foundEnds && color.Equals(kColorRightStart))
            {
                foundEnds = true;
                rightStartPos = vertices[i];
            }
        }

        Debug.LogFormat("Found points: left: {0}, right: {1}", leftIndexes.Count, rightIndexes.Count);

        if (!foundStarts)
        {
            Debug.LogWarning("Could not find Left Start point, halting!");
            return;
        }

        if (!foundEnds)
        {
            Debug.LogWarning("Could not find Right Start point, halting!");
            return;
        }

        if (leftIndexes.Count == 0)
        {
            Debug.LogWarning("Could not find any Left track points, halting!");
            return;
        }

        if (rightIndexes.Count == 0)
        {
            Debug.LogWarning("Could not find any Right track points, halting!");
            return;
        }

        // Remove duplicate vertices (this can happen sometimes...)
        leftIndexes = GetUniques(vertices, leftIndexes, kVerticesComparisonThreshold);
        rightIndexes = GetUniques(vertices, rightIndexes, kVerticesComparisonThreshold);

        Debug.LogFormat("Removed duplicate vertices... Points count now: left: {0}, right: {1}", leftIndexes.Count, rightIndexes.Count);

        // Edges are later paired by index, so unequal counts after deduplication stop here rather
        // than produce mismatched cross-sections.
        if (leftIndexes.Count != rightIndexes.Count)
        {
            Debug.LogWarningFormat("Left and Right track points aren't the same! Left: {0}, Right: {1}", leftIndexes.Count, rightIndexes.Count);
            return;
        }

        // Convert all indexes to vertices
        leftVertices = leftIndexes.ConvertAll(index => vertices[index]);
        rightVertices = rightIndexes.ConvertAll(index => vertices[index]);

        // Save vertices for debugging / visualisation
        this.Left = new List<Vector3>(leftVertices);
        this.Right = new List<Vector3>(rightVertices);

        // Locate the start points
        // -----------------------
        // Find the indexes of the left and right starting positions
        // so both arrays can be rotated to begin there

        for (var i = 0; i < leftVertices.Count; i++)
        {
            // A match always exists. Deduplication drops a vertex only when a kept vertex lies
            // within the same threshold, so either the start vertex or that kept neighbour is
            // found.
            if (Vector3.Distance(leftVertices[i], leftStartPos) < kVerticesComparisonThreshold)
            {
                leftStart = i;
                break;
            }
        }

        for (var i = 0; i < rightVertices.Count; i++)
        {
            if (Vector3.Distance(rightVertices[i], rightStartPos) < kVerticesComparisonThreshold)
            {
                rightStart = i;
                break;
            }
        }

        // Sort 
        SortByIndex(ref leftVertices, leftStart, 1);
        SortByIndex(ref rightVertices, rightStart, 1);

        // Sort vertices to be sequential
        // ------------------------------
        // This process sorts left and right arrays as a path
        // (Meaning they follow a straight line rather than jumping inside the mesh)

        Debug.LogFormat("Sorting vertices to be consecutive paths...");
        // SortAsPath empties the list it is given, so its returned list replaces the old one.
        leftVertices = SortAsPath(leftVertices, 0);
        rightVertices = SortAsPath(rightVertices, 0);

        // Create TrackPoints! Finally
        // ---------------------------

        Debug.LogFormat("Aggregating everything and converting to Track Points...");

        for (var i = 0; i < Mathf.Min(leftVertices.Count, rightVertices.Count); i++)
        {
            points.Add(new TrackPoint
            {
                Left = leftVertices[i],
                Right = rightVertices[i]
            });
        }

        // Note: Since our points list is sorted by a path, we can avoid another sorting routine
        // and only need to order it according to the track direction.

        SortByIndex(ref points, 0, IsTrackFlipped ? -1 : 1);

        Debug.LogFormat("DONE! Extracted {0} track points", points.Count);

        MeshTrackPoints = points;

        // Must run after MeshTrackPoints is assigned, because run-off vertices are matched against
        // these points.
        ProcessRunoffs();
    }

    /// <summary>
    /// Run-off vertices use a looser 0.2 duplicate threshold. Their positions are compared with
    /// track points without any transform, so the two meshes are read as sharing one local space.
    /// </summary>
    private void ProcessRunoffs()
    {
        if (RunOffMeshFilter == null)
        {
            return;
        }

        var mesh = RunOffMeshFilter.sharedMesh;
        var vertices = mesh.vertices;
        var colors = mesh.colors32;

        var kerbIndexes = new List<int>();
        var grassIndexes = new List<int>();
        var gravelIndexes = new List<int>();
        var tarmacIndexes = new List<int>();

        for (var i = 0; i < colors.Length; i++)
        {
            var color = RoundColor(colors[i]);

            if (color.Equals(kColorKerb))
            {
                kerbIndexes.Add(i);
            }
            else if (color.Equals(kColorGrass))
            {
                grassIndexes.Add(i);
            }
            else if (color.Equals(kColorGravel))
            {
                gravelIndexes.Add(i);
            }
            else if (color.Equals(kColorTarmac))
            {
                tarmacIndexes.Add(i);
            }
        }

        kerbIndexes = GetUniques(vertices, kerbIndexes, 0.2f);
        grassIndexes = GetUniques(vertices, grassIndexes, 0.2f);
        gravelIndexes = GetUniques(vertices, gravelIndexes, 0.2f);
        tarmacIndexes = GetUniques(vertices, tarmacIndexes, 0.2f);

        Debug.LogFormat("Found run-off vertices. Kerb: {0}, Grass: {1}, Gravel: {2}, Tarmac: {3}", kerbIndexes.Count, grassIndexes.Count, gravelIndexes.Count, tarmacIndexes.Count);

        // Each surface kind is matched on its own, and each call writes only its own width fields.
        SetRunoff(vertices, MeshTrackPoints, kerbIndexes, ETrackRunoffType.Kerb);
        SetRunoff(vertices, MeshTrackPoints, grassIndexes, ETrackRunoffType.Grass);
        SetRunoff(vertices, MeshTrackPoints, gravelIndexes, ETrackRunoffType.Gravel);
        SetRunoff(vertices, MeshTrackPoints, tarmacIndexes, ETrackRunoffType.Tarmac);

        // Grass on each side is overwritten with the widest of the four widths; for example kerb
        // 1.2, gravel 4 and grass 0 give grass 4. ConvertToAITrackPoints exports this value as the
        // run-off width.
        foreach (var point in MeshTrackPoints)
        {
            var max = Mathf.Max(
                            point.KerbLeft,
                            point.TarmacLeft,
                            point.GravelLeft,
                            point.GrassLeft);

            var maxR = Mathf.Max(
                            point.KerbRight,
                            point.TarmacRight,
                            point.GravelRight,
                            point.GrassRight);

            point.GrassLeft = max;
            point.GrassRight = maxR;
        }
    }

    /// <summary>
    /// Each vertex of one surface kind is assigned to the nearer edge of the nearest track point,
    /// and its distance to that edge becomes the width for that side. A later match on the same
    /// point and side overwrites the earlier value.
    /// </summary>
    private void SetRunoff(Vector3[] vertices, List<TrackPoint> points, List<int> indexes, ETrackRunoffType type)
    {
        // Shallow copy whose entries can be set to null to retire a track point for this surface
        // kind without touching MeshTrackPoints.
        var clonePoints = new List<TrackPoint>(points);
        var hasMatch = new Dictionary<int, bool>();

        foreach (var index in indexes)
        {
            var v0 = vertices[index];

            bool isLeft;
            float minDistance;
            int idx = GetClosest(clonePoints, v0, out isLeft, out minDistance);

            if (idx == -1) continue;

            MeshTrackPoints[idx].SetRunoff(type, isLeft, minDistance);

            // A point's first match is recorded and its second match retires it, so each track
            // point takes at most two vertices per surface kind.
            if (hasMatch.ContainsKey(idx))
            {
                clonePoints[idx] = null;
            }
            else
            {
                hasMatch.Add(idx, true);
            }
        }
    }

    /// <summary>
    /// Copies the list starting at start and steps by direction, wrapping at both ends, until each
    /// slot is filled once; five items, start 3 and direction 1 give 3, 4, 0, 1, 2. Wrapping jumps
    /// to the first or last index, so only directions of 1 and -1 visit each element exactly once,
    /// and start must be a valid index.
    /// </summary>
    void SortByIndex<T>(ref List<T> points, int start, int direction = 1)
    {
        var newPoints = new List<T>(points.Count);
        var currentIndex = start;

        while (newPoints.Count < points.Count)
        {
            newPoints.Add(points[currentIndex]);

            // Advance the index based on direction
            currentIndex += direction;

            // Loop around if we reach the ends
            if (currentIndex > points.Count - 1)
            {
                currentIndex = 0;
            }
            else if (currentIndex < 0)
            {
                currentIndex = points.Count - 1;
            }
        }

        points = newPoints;
    }

    /// <summary>
    /// Greedy path ordering: starting at startIndex, it repeatedly moves to the candidate
    /// GetClosest prefers, given the heading of the previous step. The first step uses heading 0,
    /// which points along +X. The caller's list is emptied, and the path is returned as a new list.
    /// </summary>
    List<Vector3> SortAsPath(List<Vector3> points, int startIndex)
    {
        if (points == null || points.Count == 0)
        {
            return points;
        }

        var sorted = new List<Vector3>(points.Count);
        var angle = 0f;

        // Start with the first point of the source array
        var reference = points[startIndex];
        sorted.Add(reference);
        points.RemoveAt(startIndex);

        // Each chosen vertex is removed by exact equality, which works because deduplication left
        // distinct positions. The heading from the previous point to the chosen one, in the XZ
        // plane, then steers the next choice.
        while (points.Count > 0)
        {
            // Use a temp variable to avoid the closest value from
            // being compared with another list
            reference = GetClosest(points, reference, angle);

            // Add to our sorted list
            sorted.Add(reference);

            // Remove from the source array
            points.Remove(reference);

            // Order may have changed!
            angle = rad_angle(reference, sorted[sorted.Count - 2]);
        }

        return sorted;
    }

    /// <summary>
    /// Sorts the remaining vertices in place by distance to refPoint, takes the
    /// NumClosestPointsToCheck nearest, and returns the one SortByAngle ranks first; with a value
    /// of 1 this is plain nearest-neighbour.
    /// </summary>
    Vector3 GetClosest(List<Vector3> points, Vector3 refPoint, float angle)
    {
        var closest = new List<Vector3>(NumClosestPointsToCheck);

        points.Sort((a, b) => SortByDistanceToPoint(a, b, refPoint));

        for (var i = 0; i < Mathf.Min(NumClosestPointsToCheck, points.Count); i++)
        {
            closest.Add(points[i]);
        }

        closest.Sort((a, b) => SortByAngle(a, b, refPoint, angle));

        return closest[0];
    }

    /// <summary>
    /// Scans every non-null point and compares the vertex with both unshifted edges. It returns -1,
    /// with minDistance left at float.MaxValue, when the list is empty or every entry is null; a
    /// tie between the two edges counts as right.
    /// </summary>
    int GetClosest(List<TrackPoint> points, Vector3 point, out bool isLeft, out float minDistance)
    {
        minDistance = float.MaxValue;
        var idx = -1;
        isLeft = false;

        for (var i = 0; i < points.Count; i++)
        {
            if (points[i] == null) continue;

            var dL = Vector3.Distance(point, points[i].GetPoint(ETrackPointType.Left));
            var dR = Vector3.Distance(point, points[i].GetPoint(ETrackPointType.Right));
            var dm = Mathf.Min(dL, dR);

            if (dm < minDistance)
            {
                idx = i;
                minDistance = dm;
                isLeft = dL < dR;
            }
        }

        return idx;
    }

    private static int SortByDistanceToTrackPoint(TrackPoint a, TrackPoint b, TrackPoint reference)
    {
        var distanceA = a.GetPoint(ETrackPointType.Mid);
        var distanceB = b.GetPoint(ETrackPointType.Mid);
        var source = reference.GetPoint(ETrackPointType.Mid);
        return SortByDistanceToPoint(distanceA, distanceB, source);
    }

    private static int SortByDistanceToPoint(Vector3 a, Vector3 b, Vector3 reference)
    {
        var distanceA = Vector3.Distance(a, reference);
        var distanceB = Vector3.Distance(b, reference);

        return distanceA.CompareTo(distanceB);
    }

    /// <summary>
    /// Ranks two candidates for the next path step by comparing the heading from the reference to
    /// each candidate with the previous step's heading. Distances are measured after cubing heights
    /// with their sign kept, so vertical gaps weigh far more.
    /// </summary>
    private static int SortByAngle(Vector3 a, Vector3 b, Vector3 reference, float angle)
    {
        // Angular distance
        var angularDistA = rad_angle(a, reference);
        var angularDistB = rad_angle(b, reference);

        var angularDiffA = Mathf.Abs(angularDistA - angle);
        var angularDiffB = Mathf.Abs(angularDistB - angle);

        // Might not be the best check
        // Generally used when on upper and lower paths
        // Avoids "swapping" between upper and lower path
        // when calculations have similar angles
        var signA = a.y > 0f ? 1 : -1;
        var signB = b.y > 0f ? 1 : -1;
        var signRef = reference.y > 0f ? 1 : -1;

        // For example a height of 2 becomes 8, -2 becomes -8 and 0.5 becomes 0.125, so small
        // heights shrink and large ones grow.
        a.y = Mathf.Abs(a.y * a.y * a.y) * signA;
        b.y = Mathf.Abs(b.y * b.y * b.y) * signB;
        reference.y = Mathf.Abs(reference.y * reference.y * reference.y) * signRef;

        var d0 = Vector3.Distance(a, reference);
        var d1 = Vector3.Distance(b, reference);
        // If the distances differ by at least kDistanceThreshold, the nearer candidate wins.
        // Otherwise, if the two heading differences are within kAngleThreshold of each other, the
        // better-aligned candidate wins, and if not, the nearer one does. With the defaults of 10
        // and 0.2, distances 3 and 5 with heading differences 0.3 and 0.15 pick the farther
        // candidate by angle, while 0.9 and 0.15 pick the nearer one.
        var threshold = Mathf.Abs(d0 - d1);

        // Prioritize points that are close
        if (threshold >= kDistanceThreshold)
        {
            return d0.CompareTo(d1);
        }

        if (Mathf.Abs(angularDiffA - angularDiffB) <= kAngleThreshold)
        {
            return angularDiffA.CompareTo(angularDiffB);
        }

        return d0.CompareTo(d1);
    }

    /// <summary>
    /// Heading from b to a in the XZ plane, in radians from -π to π, with 0 along +X; height is
    /// ignored.
    /// </summary>
    private static float rad_angle(Vector3 a, Vector3 b)
    {
        return (float)Math.Atan2((double)(a.z - b.z), (double)(a.x - b.x));
    }

    /// <summary>
    /// Keeps, in input order, each index whose vertex lies at least distanceThreshold from every
    /// vertex already kept; x positions 0, 0.03 and 0.07 with 0.05 keep 0 and 0.07. Because each
    /// index is compared with all kept ones, the cost grows with the square of the count.
    /// </summary>
    private static List<int> GetUniques(IList<Vector3> vertices, IList<int> indexes, float distanceThreshold = 0.05f)
    {
        var uniques = new List<int>();

        foreach (var index in indexes)
        {
            var found = false;

            foreach (var item in uniques)
            {
                var d = Vector3.Distance(vertices[index], vertices[item]);

                if (d < distanceThreshold)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                uniques.Add(index);
            }
        }

        return uniques;
    }

    private static List<Vector3?> NullifyDuplicates(IList<Vector3> vertices)
    {
        var length = vertices.Count;
        var cleaned = new List<Vector3?>(length);
        Vector3? nill = null;

        for (int i = 0; i < length; i++)
        {
            var found = false;
            var v0 = vertices[i];

            for (int j = i + 1; j < length; j++)
            {
                var v1 = vertices[j];

                if (Vector3.Distance(v0, v1) < kVerticesComparisonThreshold)
                {
                    found = true;
                    break;
                }
            }

            cleaned.Add(found ? nill : (Vector3?)v0);
        }

        return cleaned;
    }

    /// <summary>
    /// Rounds each channel to the nearest tenth and forces alpha to 1, so the result matches the
    /// marker constants, which were built with alpha 1.
    /// </summary>
    public static Color32 RoundColor(Color32 color32)
    {
        var color = (Color)color32;

        // This is done due to some color compression with this shader at rendering
        // Colors end up being different from the rendering and importing
        // Example of this compression is below:
        // Color(1, 0, 0) -> Color(1, 6.10352E-05, 4.52995E-05)
        color.r = Mathf.Round(color.r * 10f) / 10f;
        color.g = Mathf.Round(color.g * 10f) / 10f;
        color.b = Mathf.Round(color.b * 10f) / 10f;
        color.a = 1;

        return color;
    }
}
