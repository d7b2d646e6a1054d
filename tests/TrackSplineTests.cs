/*
 * Tests the spline types: a WaypointSpline from the LoopSpline prefab has a looped length, passes
 * its child points in order and wraps distances past that length. A CubicSpline through points on
 * one line stays on the line, and a WaypointSpline cut to one child reports zero length.
 */
using UnityEngine;
using Xunit;

public class TrackSplineTests : EngineTest
{
    [Fact]
    public void WaypointSplineLoopsThroughItsChildPoints()
    {
        WaypointSpline spline = Spawn("Tests/LoopSpline").GetComponent<WaypointSpline>();
        EngineLoop.Step();

        // A square of 100 m sides: the loop is 400 m and passes each corner in order.
        Assert.Equal(400f, spline.Dist, 2);
        for (int i = 0; i < 4; i++)
        {
            // Child i sits at distance i * 100, so child 2 is at 200 m.
            Assert.True((spline.GetSplinePoint(i * 100f) - spline.transform.GetChild(i).position).magnitude < 0.01f);
        }
        // 450 m is one 400 m lap plus 50, so it lands where 50 m does.
        Assert.True((spline.GetSplinePoint(450f) - spline.GetSplinePoint(50f)).magnitude < 0.01f);
    }

    [Fact]
    public void SplineThroughPointsOnALineFollowsTheLine()
    {
        var spline = new CubicSpline(new[] { Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(30f, 0f, 0f), new Vector3(35f, 0f, 0f) });

        foreach (float d in new[] { 5f, 20f, 32f })
        {
            // The points are 10, 20 and 5 m apart, yet distance d still maps to x = d.
            Assert.True((spline.GetSplinePoint(d) - new Vector3(d, 0f, 0f)).magnitude < 0.01f);
        }
    }

    [Fact]
    public void WaypointSplineWithOnePointHasNoSpline()
    {
        WaypointSpline spline = Spawn("Tests/LoopSpline").GetComponent<WaypointSpline>();
        // Deleting index 1 each time keeps only the first child, and Setup then rebuilds from it.
        while (spline.transform.childCount > 1)
        {
            Object.DestroyImmediate(spline.transform.GetChild(1).gameObject);
        }
        spline.Setup();

        Assert.Equal(0f, spline.Dist);
    }
}
