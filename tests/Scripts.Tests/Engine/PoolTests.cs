/*
 * Checks the object pool. Init builds inactive copies under a holder object, Allocate activates a
 * free copy or makes a new one, and Free deactivates it for reuse. Destroyed copies or holders are
 * replaced.
 */
using UnityEngine;
using Xunit;

namespace EngineTests;

public class PoolTests
{
    public PoolTests() { EngineRunner.Reset(); }

    [Fact]
    public void InitMakesInactiveCopiesThatAllocateReuses()
    {
        var proto = new GameObject("bullet");
        var pool = new Pool(proto);
        pool.Init(2);
        var a = pool.Allocate();
        var holder = a.transform.parent;
        Assert.Equal("bullet", holder.name);
        Assert.Equal(2, holder.childCount);
        var other = holder.GetChild(0).gameObject == a ? holder.GetChild(1).gameObject : holder.GetChild(0).gameObject;
        Assert.True(a.activeSelf);
        Assert.False(other.activeSelf);
        var b = pool.Allocate();
        Assert.Same(other, b);
        // Both copies are in use, so a third is created under the same holder.
        pool.Allocate();
        Assert.Equal(3, holder.childCount);
        pool.Free(b);
        Assert.False(b.activeSelf);
        Assert.Same(b, pool.Allocate());
    }

    [Fact]
    public void DestroyedObjectsAndParentAreReplaced()
    {
        var pool = new Pool(new GameObject("proto"), "holder");
        pool.Init(2);
        var a = pool.Allocate();
        var b = pool.Allocate();
        pool.Free(a);
        pool.Free(b);
        Object.Destroy(b);
        // b was destroyed while free, so Allocate is expected to pass over it and return a.
        Assert.Same(a, pool.Allocate());
        Object.Destroy(a.transform.parent.gameObject);
        var fresh = pool.Allocate();
        Assert.Equal("holder", fresh.transform.parent.name);
        Assert.Throws<System.ArgumentNullException>(() => new Pool(null));
    }
}
