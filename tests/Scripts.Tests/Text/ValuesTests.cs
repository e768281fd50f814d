/*
 * Tests small value types and helpers: Extent2dInt, padding on four sides; Vector2dInt, an integer
 * vector; AqUtils, for rects, Unix time, easing and exception text; and the DefaultComparers used
 * to key dictionaries.
 */
using System;
using System.Collections.Generic;
using ALNOMEX;
using UnityEngine;
using Xunit;

public class ValuesTests
{
    [Fact]
    public void ExtentPadsARect()
    {
        var r = new Extent2dInt(1, 2, 3, 4).Add(new RectInt(10, 20, 5, 6));
        // The extent's arguments pad left, right, top and bottom in that order. Left is 10−1 = 9,
        // Right is 15+2 = 17, Top is 20−3 = 17 and Bottom is 26+4 = 30.
        Assert.Equal((9, 17, 17, 30), (r.Left, r.Top, r.Right, r.Bottom));
        var e = new Extent2dInt(-1f, 2.9f, 3f, 7f);
        // −1 is raised to 0 and 2.9 is truncated to 2. Width sums the two horizontal sides and
        // Height the two vertical ones, so 3+7 = 10.
        Assert.Equal((0, 2, 3, 7, 2, 10), (e.XLeft, e.XRight, e.YTop, e.YBottom, e.Width, e.Height));
        RectInt edges = e;
        Assert.Equal((0, 3, 2, 7), (edges.Left, edges.Top, edges.Right, edges.Bottom));
        e.Set(5, -5, 1, 1);
        // −5 is raised to 0, so Width is 5+0.
        Assert.Equal(5, e.Width);
    }

    [Fact]
    public void IntVectorsCountAndCompare()
    {
        var a = new Vector2dInt(3, -3);
        // Products are truncated toward zero: 1.5 becomes 1 and −1.5 becomes −1.
        Assert.True(a * 0.5f == new Vector2dInt(1, -1) && 2f * a == new Vector2dInt(6, -6));
        // Integer division also truncates toward zero: 3/2 = 1 and −3/2 = −1.
        Assert.True(a / 2 == new Vector2dInt(1, -1) && -a == new Vector2dInt(-3, 3) && a - a == Vector2dInt.Zero);
        Assert.True(a + new Vector2dInt(1, 1) != a);
        Vector2dInt fromV = new Vector2(1.9f, -1.9f), fromV3 = new Vector3(2, 3, 4);
        Assert.Equal(new Vector2dInt(1, -1), fromV);
        Vector3 back = fromV3;
        // Converting from a Vector3 drops z, so converting back gives z = 0.
        Assert.Equal(new Vector3(2, 3, 0), back);
        var set = new HashSet<Vector2dInt> { new Vector2dInt(a), a };
        // A copy is equal to the original and has the same hash, so the set holds a single vector.
        Assert.Single(set);
    }

    [Fact]
    public void AqUtilsRectsTimesAndEasing()
    {
        var r = AqUtils.NormalizedRect(new Rect(10, 5, -4, -2));
        // A negative width or height is flipped: x becomes 10−4 = 6 and y becomes 5−2 = 3.
        Assert.Equal((6f, 3f, 4f, 2f), (r.x, r.y, r.width, r.height));
        Assert.Equal(1, AqUtils.ToUnixTimeUtc(AqUtils.UnixZeroTimeUtc.AddSeconds(1.9)));
        // Fractional seconds are truncated toward zero on both sides of the epoch.
        Assert.Equal(-1, AqUtils.ToUnixTimeUtc(AqUtils.UnixZeroTimeUtc.AddSeconds(-1.9)));
        // A local DateTime is converted to UTC first, so the two readings differ by at most one
        // second.
        Assert.InRange(AqUtils.UnixTimeNowUtc() - AqUtils.ToUnixTimeUtc(DateTime.Now), 0, 1);
        // Each value is 10 plus a fraction f of the distance 10. EaseOut at 0.25 gives f = 0.5.
        // EaseIn at 0.5 gives f = 0.25. EaseInOut gives 0.125 at 0.25 and 0.875 at 0.75.
        Assert.Equal((15f, 12.5f, 11.25f, 18.75f), (AqUtils.EaseOut(10, 20, 0.25f, 2), AqUtils.EaseIn(10, 20, 0.5f, 2),
            AqUtils.EaseInOut(10, 20, 0.25f, 2), AqUtils.EaseInOut(10, 20, 0.75f, 2)));
        Assert.Contains("boom", AqUtils.FormatInnerException(new Exception("boom")));
    }

    [Fact]
    public void EqualityComparersKeyDictionaries()
    {
        var g = Guid.NewGuid();
        var byGuid = new Dictionary<Guid, int>(DefaultComparers.ComparerGuid) { { g, 1 } };
        // A Guid parsed from its own text matches the key.
        Assert.True(byGuid.ContainsKey(new Guid(g.ToString())) && !byGuid.ContainsKey(Guid.Empty));
        var byVector = new Dictionary<Vector2, int>(DefaultComparers.ComparerVector2) { { new Vector2(1, 2), 1 } };
        Assert.True(byVector.ContainsKey(new Vector2(1, 2)) && !byVector.ContainsKey(new Vector2(2, 1)));
    }
}
