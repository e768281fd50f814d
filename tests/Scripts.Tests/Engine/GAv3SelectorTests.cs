/*
 * Checks that waking a selector clone instantiates its GAv3_common prefab, and that a missing
 * prefab is logged rather than thrown.
 */
using UnityEngine;
using Xunit;

namespace EngineTests;

public class GAv3SelectorTests
{
    public GAv3SelectorTests() { EngineRunner.Reset(); }

    [Fact]
    public void WakingClonesTheCommonPrefab()
    {
        var assets = new GameObject("assets");
        // The inactive parent keeps the originals from waking, so only the instantiated copy,
        // which has no parent, wakes. FindObjectOfType then finds just the clone's Animation.
        assets.SetActive(false);
        var common = new GameObject("GAv3");
        common.AddComponent<Animation>();
        common.transform.parent = assets.transform;
        var host = new GameObject("selector");
        host.transform.parent = assets.transform;
        var selector = host.AddComponent<GAv3Selector>();
        selector.GAv3_common = common;

        Object.Instantiate(selector.gameObject);

        var clone = Object.FindObjectOfType<Animation>();
        Assert.Equal("GAv3(Clone)", clone.name);
        Assert.Empty(Debug.logs);
        selector.GAv3_common = null;
        Object.Instantiate(selector.gameObject);
        Assert.Contains("ArgumentException", Assert.Single(Debug.logs).message);
    }
}
