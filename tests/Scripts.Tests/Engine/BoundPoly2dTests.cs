/*
 * Tests polygon point containment, drawing and comparison, both alone and in sets. A holder
 * transform's x and y offset the polygon, and its z becomes the draw depth and ZOrder. RuntimeInit
 * ties a polygon or set to its holder before points are tested.
 */
using System.Reflection;
using ALNOMEX;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class BoundPoly2dTests
{
    public BoundPoly2dTests() { EngineRunner.Reset(); }

    static BoundPoly2d Square()
    {
        var poly = new BoundPoly2d();
        // A 2 by 2 square given with a repeated corner and a closing copy of the first point; the
        // drawing test expects only four edges from these six points.
        poly.Init(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(0, 0) });
        return poly;
    }

    [Fact]
    public void PointsInsideTheHeldPolygon()
    {
        var holder = new GameObject("h").transform;
        holder.localPosition = new Vector3(10, 0, 3);
        var set = new BoundPoly2dSet();
        set.AddBoundPoly(Square());
        set.RuntimeInit(holder);
        // With the holder at x 10 the square spans x 10 to 12. So (11, 1) is inside, while the
        // untranslated (1, 1) and (13, 1) are not.
        Assert.True(set.IsPointInside(new Vector2(11, 1)));
        Assert.False(set.IsPointInside(new Vector2(1, 1)));
        Assert.False(set.IsPointInside(new Vector2(13, 1)));
        Assert.False(new BoundPoly2dSet().IsPointInside(new Vector2(11, 1)));
        Assert.Equal(3f, set.ZOrder);
    }

    [Fact]
    public void VerticesSetAgainOrLoadedAreTestedAnew()
    {
        var holder = new GameObject("h").transform;
        var square = Square();
        square.RuntimeInit(holder);
        Assert.True(square.IsPointInside(new Vector2(1, 1)));
        square.Init(new[] { new Vector2(4, 0), new Vector2(6, 0), new Vector2(6, 2), new Vector2(4, 2), new Vector2(4, 0), new Vector2(4, 0) });
        // Init after RuntimeInit must take effect at once: the new square spans x 4 to 6.
        Assert.True(square.IsPointInside(new Vector2(5.5f, 1.5f)));

        // as the engine loads a saved polygon: only its serialized fields are set
        var loaded = new BoundPoly2d();
        typeof(BoundPoly2d).GetField("mHullVertices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loaded, Square().Vertices);
        var set = new BoundPoly2dSet();
        set.AddBoundPoly(loaded);
        set.RuntimeInit(holder);
        Assert.True(set.IsPointInside(new Vector2(1, 1)));
    }

    [Fact]
    public void DrawingClosesTheOutline()
    {
        var holder = new GameObject("h").transform;
        holder.localPosition = new Vector3(1, 1, 5);
        var square = Square();
        square.RuntimeInit(holder);
        square.DebugDraw(new Color(1, 0, 0, 1));
        Assert.Equal(4, Debug.lines.Count);
        // The expected first edge runs from local (0, 0) to (0, 2), against the input's direction.
        // It is shifted by the holder's (1, 1) and placed at the holder's z of 5.
        Assert.Equal(new Vector3(1, 1, 5), Debug.lines[0].start);
        Assert.Equal(new Vector3(1, 3, 5), Debug.lines[0].end);
        Assert.Equal(new Vector3(3, 1, 5), Debug.lines[1].start);
        Assert.Equal(new Vector3(1, 1, 5), Debug.lines[1].end);
    }

    [Fact]
    public void CopiesCompareEqual()
    {
        var set = new BoundPoly2dSet();
        set.AddBoundPoly(Square());
        var copy = BoundPoly2dSet.CopyFrom(set);
        Assert.True(copy.IsEqualTo(set));
        Assert.False(copy.IsEqualTo(null));
        copy.RuntimeInit(new GameObject("h").transform);
        Assert.True(copy.IsPointInside(new Vector2(1, 1)));
        copy.AddBoundPoly(Square());
        // A set with one more polygon is no longer equal, and neither is one whose polygon has a
        // different fourth vertex.
        Assert.False(copy.IsEqualTo(set));
        var other = new BoundPoly2dSet();
        var moved = Square();
        moved.Init(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 3) });
        other.AddBoundPoly(moved);
        Assert.False(other.IsEqualTo(set));
    }
}
