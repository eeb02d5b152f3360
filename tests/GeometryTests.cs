using System.Collections.Generic;
using System.Reflection;
using Shapes;
using UnityEngine;
using Xunit;

public class GeometryTests : System.IDisposable
{
    public GeometryTests() { Engine.Shutdown(); }

    public void Dispose() { Engine.Shutdown(); }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
    }

    static Vector3 V(float x, float y, float z = 0f) { return new Vector3(x, y, z); }

    [Fact]
    public void VMathIntersectsLinesAndProjectsOntoSegments()
    {
        Vector3 hit;
        // Lines, not segments: they meet beyond both pairs of points.
        Assert.True(VMath.LineLineIntersection(out hit, V(0, 0), V(1, 1), V(0, 4), V(1, 3)));
        Near(V(2, 2), hit);
        // Skew lines: false, and the midpoint of their nearest points.
        Assert.False(VMath.LineLineIntersection(out hit, V(0, 0), V(1, 0), V(0, 1), V(0, 1, 1)));
        Near(V(0, 0.5f), hit);
        Near(V(1, 0), VMath.ProjectPointOnLineSegment(V(0, 0), V(2, 0), V(1, 3)));
        Near(V(2, 0), VMath.ProjectPointOnLineSegment(V(0, 0), V(2, 0), V(5, 1)));
    }

    [Fact]
    public void SegmentsIntersectWithinTheirAllowanceAndTellTheirPoints()
    {
        var diagonal = new Line(V(0, 0), V(2, 2));
        Vector3 hit;
        Assert.True(diagonal.Intersect(new Line(V(0, 2), V(2, 0)), out hit));
        Near(V(1, 1), hit);
        // Stops 0.14 short of the diagonal: only an allowance lets it meet.
        var shortOne = new Line(V(0, 2), V(0.9f, 1.1f));
        Assert.False(diagonal.Intersect(shortOne, out hit));
        Assert.True(diagonal.Intersect(shortOne, out hit, 0.2f));

        Assert.True(diagonal.OnLine(V(1, 1)));
        Assert.False(diagonal.OnLine(V(1, 1.1f)));
        Assert.True(diagonal.OnLine(V(1, 1.1f), 0.1f));
        Assert.False(diagonal.OnLine(V(3, 3), 0.5f));

        Near(V(1, 1), diagonal.NearestPoint(V(0, 2)));
        Near(V(0, 0), diagonal.NearestPoint(V(-1, -3)));
        Near(V(2, 2), diagonal.NearestPoint(V(2, 5)));
    }

    [Fact]
    public void PolylineCountsCrossingsAndFindsNearestPointsAndItsPlane()
    {
        var square = new Polyline(new List<Vector3> { V(0, 0), V(2, 0), V(2, 2), V(0, 2), V(0, 0) });
        Assert.Equal(4, square.count);
        Assert.Equal(2, square.Intersect(new Line(V(-1, 1), V(3, 1))).Count);
        Assert.Empty(square.Intersect(new Line(V(0.5f, 0.5f), V(1.5f, 1.5f))));
        Near(V(2, 1), square.ProjectToNearest(V(3, 1)));
        Near(V(1, 0), square.ProjectToNearest(V(1, 0.4f)));
        Assert.True(square.OnLine(V(1, 0.05f)));
        Assert.False(square.OnLine(V(1, 0.4f)));
        Near(V(1, 1), square.ProjectToPlane(V(1, 1, 5)));

        // The count is of the points written: four starts and the end, the starts alone in a
        // buffer of four, none for no lines.
        var points = new Vector3[5];
        Assert.Equal(5, square.ToArray(ref points));
        Near(V(0, 0), points[4]);
        points = new Vector3[4];
        Assert.Equal(4, square.ToArray(ref points));
        Assert.Equal(0, new Polyline().ToArray(ref points));
    }

    [Fact]
    public void TriangleAndRectangleQueries()
    {
        var triangle = new Triangle(V(0, 0), V(0, 4), V(3, 4));
        Assert.Equal(1, triangle.shortest);
        Assert.True(triangle.Adjacent(new Triangle(V(3, 4), V(9, 9), V(0, 4))));
        Assert.False(triangle.Adjacent(new Triangle(V(0, 0), V(-1, -1), V(-2, 0))));

        // Corners p1 p2 over p3 p4: the diagonals are p1-p4 and p2-p3.
        var rect = new Rectangle(V(0, 2), V(4, 2), V(0, 0), V(4, 0));
        Assert.Equal(4f, rect.width, 4);
        Assert.Equal(2f, rect.height, 4);
        Near(V(2, 1), rect.center);
        Assert.Equal(1f, Mathf.Abs(rect.normal.z), 4);

        // A corner off the others' plane is brought onto one plane with the rest.
        var bent = new Rectangle(V(0, 2), V(4, 2), V(0, 0), V(4, 0, 1));
        foreach (Vector3 corner in new[] { bent.p2, bent.p3, bent.p4 })
            Assert.Equal(0f, Vector3.Dot(bent.normal, corner - bent.p1), 4);
    }

    [Fact]
    public void BezierPointSplitTangentAndNormal()
    {
        var arch = new Bezier(V(0, 0, 0), V(0, 0, 1), V(1, 0, 1), V(1, 0, 0));
        Near(V(0.5f, 0, 0.75f), arch.GetPoint(0.5f));
        Bezier[] halves = arch.Split(0.3f);
        Near(arch.GetPoint(0.15f), halves[0].GetPoint(0.5f));
        Near(arch.GetPoint(0.65f), halves[1].GetPoint(0.5f));
        Near(V(1, 0, 0), arch.Tangent(0.5f));
        // The normal is a unit vector across the tangent, in the curve's plane.
        Vector3 normal = arch.Normal(0.25f);
        Assert.Equal(0f, Vector3.Dot(normal, arch.Tangent(0.25f)), 4);
        Assert.Equal(0f, normal.y, 4);
        Assert.Equal(1f, normal.magnitude, 4);
    }

    [Fact]
    public void ShapeBinderKeepsItsSubjectInsideItsPolygon()
    {
        var subject = new GameObject("Subject").transform;
        var binder = new GameObject("Binder").AddComponent<ShapeBinder>();
        // The editor's Reset gives the triangle (0,0,0) (0,0,1) (1,0,0) on the ground plane.
        typeof(ShapeBinder).GetMethod("Reset", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(binder, null);
        binder.subject = subject;

        subject.position = V(0.2f, 3f, 0.2f);
        Engine.Step();
        Near(V(0.2f, 0f, 0.2f), subject.position);

        subject.position = V(2f, -1f, 2f);
        Engine.Step();
        Near(V(0.5f, 0f, 0.5f), subject.position);
        Assert.Empty(Engine.errors);
    }
}
