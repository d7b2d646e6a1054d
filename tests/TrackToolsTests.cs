using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The editor's track tools, called as its inspector buttons are, on the TrackTools prefab: a small
/// stadium of coloured meshes (main straight at x = 0 driven +z, start line at z = 0, pit lane on
/// the right) and an AICarTweaker on the shipped Coastline.
/// </summary>
public class TrackToolsTests : EngineTest
{
    static T Tool<T>(string name) where T : Component
    {
        Assert.True(Host.Boot("TrackTools"));
        return GameObject.Find("TrackTools(Clone)").transform.Find(name).GetComponent<T>();
    }

    [Fact]
    public void ImportGivesTheMeshPointsInLapOrderFromTheStartLine()
    {
        AITrack track = Tool<AITrack>("ImportedTrack");
        Host.Execute("call ImportedTrack ImportFromMeshes");
        List<AITrackPoint> points = track.TrackPoints;

        // 44 coloured vertices per edge less the 4 duplicated joins, then the pit lane's 16.
        Assert.Equal(56, points.Count);
        Assert.Equal(40, track.NumMainLoopPoints);
        Assert.Equal(AITrackPoint.EType.StartLine, points[0].Type);
        Assert.Equal(new Vector3(-6f, 0f, 0f), points[0].PositionLeft);
        Assert.Equal(new Vector3(6f, 0f, 0f), points[0].PositionRight);
        // Around the stadium's middle (-60, 0) each point is a step further round, never a jump.
        float angle = 0f;
        for (int i = 1; i < 40; i++)
        {
            Vector3 p = points[i].Position;
            float next = (float)(System.Math.Atan2(p.z, p.x + 60f) * 180.0 / System.Math.PI);
            next = next < 0f ? next + 360f : next;
            Assert.InRange(next - angle, 1f, 60f);
            angle = next;
        }
        Assert.Equal(AITrackPoint.EType.StartSector, points[12].Type);
        Assert.Equal(AITrackPoint.EType.StartSector, points[25].Type);
        Assert.Equal(AITrackPoint.EType.PitStart, points[38].Type);
        Assert.Equal(AITrackPoint.EType.PitEnd, points[39].Type);

        // The pit lane runs from its start markers (the entry); its point nearest the start line
        // becomes its start line, with the pit boxes before it.
        Assert.Equal(-93f, points[40].Position.z);
        Assert.Equal(AITrackPoint.EType.PitLaneFast, points[41].Type);
        Assert.Equal(AITrackPoint.EType.PitTeam10, points[42].Type);
        Assert.Equal(AITrackPoint.EType.PitPlayer1, points[53].Type);
        Assert.Equal(AITrackPoint.EType.PitSafety, points[54].Type);
        Assert.Equal(AITrackPoint.EType.PitLaneStartLine, points[55].Type);

        // Run-off: a 1 m kerb inside the curve and 8 m of gravel outside; the widest is the run-off.
        Assert.Equal(1f, points[10].KerbWidthLeft, 1);
        Assert.Equal(8f, points[10].GravelWidthRight, 1);
        Assert.Equal(8f, points[10].RunOffWidthRight, 1);
        Assert.Equal(3f, points[3].AsphaltWidthRight, 1);
        Assert.Equal(5f, points[3].RunOffWidthLeft, 1);
    }

    [Fact]
    public void BakeSpansTheImportedTrackAndSnapsTheRacingLine()
    {
        AITrack track = Tool<AITrack>("ImportedTrack");
        Host.Execute("call ImportedTrack ImportFromMeshes");
        Host.Execute("call ImportedTrack Bake");

        // Two 200 m straights and two half circles of 60 m, in spans of about 5 m.
        Assert.InRange(track.TrackDistance, 770f, 780f);
        Assert.InRange(track.NumMainLoopSpans, 145, 150);
        Assert.True(track.NumSpans > track.NumMainLoopSpans);

        // The racing line mesh keeps to the outside of the straights (x = 3.5 of ±6) and clips the
        // apex 2 m from the inside edge, where the line's radius is the curve's.
        AITrack.Span straight = track.GetSpan(track.GetPointFirstSpan(3));
        Assert.Equal(0.79f, straight.Line, 2);
        Assert.Equal(0f, straight.Radius);
        AITrack.Span apex = track.GetSpan(track.GetPointFirstSpan(12));
        Assert.Equal(0.17f, apex.Line, 2);
        Assert.InRange(apex.Radius, 55f, 65f);
    }

    [Fact]
    public void DoLapTimesALapOnTheShippedTrackThatFollowsTheSetUp()
    {
        AICarTweaker tweaker = Tool<AICarTweaker>("AICarTweaker");
        AICarTweakerData setup = tweaker.Setup;
        List<string> errors = new List<string>();
        Application.LogCallback onLog = (message, stack, type) =>
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                errors.Add(message);
            }
        };
        Application.logMessageReceived += onLog;

        Host.Execute("call AICarTweaker DoLap");
        float lap = setup.LapTime.x;
        Assert.InRange(lap, 10f, 120f);
        Assert.Equal(lap, setup.LapTime.y);
        Assert.InRange(setup.TimeAtFullThrottle, 30f, 100f);
        Assert.True(setup.TyreLife.x > 1f && setup.FuelLife.x > 1f);
        Assert.Equal(0, GameObject.Find("Coastline").GetComponentInChildren<AITrack>().NumCars);
        Assert.Null(tweaker.GetComponent<AICar>());

        // A stronger engine is faster; y is the change.
        setup.CarComponents.Engine = 400f;
        Host.Execute("call AICarTweaker DoLap");
        Assert.True(setup.LapTime.y < -0.2f);
        Assert.Equal(lap + setup.LapTime.y, setup.LapTime.x, 3);

        // Hard tyres last longer but grip less.
        float softLife = setup.TyreLife.x;
        lap = setup.LapTime.x;
        setup.CarSetup.Tyres = ETyreType.Hard;
        Host.Execute("call AICarTweaker DoLap");
        Assert.True(setup.TyreLife.x > softLife);
        Assert.Equal(setup.TyreLife.x - softLife, setup.TyreLife.y, 3);
        Assert.True(setup.LapTime.x > lap);
        Application.logMessageReceived -= onLog;
        Assert.Empty(errors);
    }
}
