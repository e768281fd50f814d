/*
 * Checks that one persistent object is created or adopted and holds components by type and
 * optional name. Also checks that pause and quit messages reach its static events.
 */
using System;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class PersistentGameObjectTests
{
    public PersistentGameObjectTests() { EngineRunner.Reset(); }

    [Fact]
    public void OneObjectHoldsTheComponents()
    {
        var p = PersistentGameObject.Instance;
        var a = PersistentGameObject.GetOrAddComponent<Animation>();
        Assert.Same(p, PersistentGameObject.Instance);
        Assert.Same(a, PersistentGameObject.GetOrAddComponent(typeof(Animation)));
        Assert.Same(p.gameObject, a.gameObject);
        // A name gives a component separate from the unnamed one. The same name returns it again,
        // and another name makes a new one.
        var named = PersistentGameObject.GetOrAddComponent<Animation>("x");
        Assert.NotSame(a, named);
        Assert.Same(named, PersistentGameObject.GetOrAddComponent(typeof(Animation), "x"));
        Assert.NotSame(named, PersistentGameObject.GetOrAddComponent<Animation>("y"));
    }

    [Fact]
    public void AnInstanceInTheSceneIsAdopted()
    {
        var own = new GameObject("scene").AddComponent<PersistentGameObject>();
        Assert.Same(own, PersistentGameObject.Instance);
        Assert.Same(own.gameObject, PersistentGameObject.GetOrAddComponent<Animation>().gameObject);
    }

    [Fact]
    public void PauseAndQuitReachTheEvents()
    {
        var seen = "";
        Action<bool> onPause = b => seen += b;
        Action onQuit = () => seen += "quit";
        PersistentGameObject.OnPause += onPause;
        PersistentGameObject.OnQuit += onQuit;
        // Touching Instance creates the object that receives the runner's pause and quit calls.
        var _ = PersistentGameObject.Instance;
        EngineRunner.ApplicationPause(true);
        EngineRunner.ApplicationPause(false);
        EngineRunner.ApplicationQuit();
        // The events are static, so handlers come off before asserting, keeping later tests
        // unaffected even if the assert fails.
        PersistentGameObject.OnPause -= onPause;
        PersistentGameObject.OnQuit -= onQuit;
        Assert.Equal("TrueFalsequit", seen);
    }
}
