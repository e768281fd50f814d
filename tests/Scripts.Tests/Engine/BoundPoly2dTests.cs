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
        Assert.True(set.IsPointInside(new Vector2(11, 1)));
        Assert.False(set.IsPointInside(new Vector2(1, 1)));
        Assert.False(set.IsPointInside(new Vector2(13, 1)));
        Assert.False(new BoundPoly2dSet().IsPointInside(new Vector2(11, 1)));
        Assert.Equal(3f, set.ZOrder);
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
        Assert.False(copy.IsEqualTo(set));
        var other = new BoundPoly2dSet();
        var moved = Square();
        moved.Init(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 3) });
        other.AddBoundPoly(moved);
        Assert.False(other.IsEqualTo(set));
    }
}
