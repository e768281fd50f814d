/*
 * Checks that callbacks added to a cancelable bunch fire at most once and stop firing after
 * cancellation, including when the behaviour owning the bunch is destroyed.
 */
using ALNOMEX;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class CancelableTests
{
    public CancelableTests() { EngineRunner.Reset(); }

    [Fact]
    public void DestroyedBehaviourSilencesItsCallbacks()
    {
        var cb = new GameObject("c").AddComponent<CancelableBehaviour>();
        int got = 0;
        var early = cb.bunch.Add<int>(r => got += r, () => got = -1);
        var late = cb.bunch.Add<int>(r => got += r, () => got = -1);
        early.Succeed(5);
        // Destroy is expected to cancel at once, with no frame run, so late's success and failure
        // both go nowhere.
        Object.Destroy(cb.gameObject);
        late.Succeed(7);
        late.Fail();
        Assert.Equal(5, got);
        Assert.True(late.isCanceled && cb.bunch.isCanceled);
    }

    [Fact]
    public void EachFormFiresOnceUntilCanceled()
    {
        var seen = "";
        var bunch = new CancelableBunch(new Cancelable<int>(3));
        var b = bunch.Add(ok => seen += ok);
        var s = bunch.Add(() => seen += "s", () => seen += "f");
        var r = bunch.Add<int>(x => seen += x, () => seen += "f");
        var r2 = bunch.Add<int, int>((x, y) => seen += x + y, () => seen += "f");
        var e = bunch.Add<int, string>(x => seen += x, x => seen += x);
        var n = bunch.Add<string>(() => seen += "n", x => seen += x);
        b.Complete(false);
        b.Complete(true);
        s.Complete(true);
        s.Fail();
        r.Succeed(1);
        r2.Succeed(2, 3);
        e.Fail("e");
        n.Succeed();
        // Trace: False from b's first call, then s, then 1, then 5 because x + y is summed before
        // appending, then e from the failure, then n. Each second call is ignored.
        Assert.Equal("Falses15en", seen);
        var left = bunch.Add<int>(x => seen += x, () => seen += "f");
        bunch.Cancel();
        left.Succeed(9);
        left.Fail();
        Assert.Equal("Falses15en", seen);
        var item = new Cancelable<string>("v");
        // Adding to a canceled bunch is expected to leave it not canceled until Cancel is called
        // again. That second Cancel cancels the item but keeps its Value.
        bunch.Add(item);
        Assert.False(bunch.isCanceled);
        bunch.Cancel();
        Assert.True(item.isCanceled);
        Assert.Equal("v", item.Value);
    }
}
