/*
 * Drives the engine's timer and coroutine helpers through EngineRunner, which advances simulated
 * frames and Time.time, and checks when callbacks fire. The constructor calls EngineRunner.Reset,
 * so each test starts with a fresh clock and frame count. Each test then schedules work and either
 * steps a fixed number of frames or uses RunUntil, which succeeds only if a condition holds within
 * a frame limit. The tests assert on counters captured by lambdas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class TimerTests
{
    public TimerTests() { EngineRunner.Reset(); }

    /// <summary>
    /// Endless coroutine that calls step once per frame, yielding null so it resumes on the next
    /// frame. It never finishes by itself and runs until it is stopped.
    /// </summary>
    static IEnumerator Steps(Action step)
    {
        for (;;) { step(); yield return null; }
    }

    [Fact]
    public void DelayCallsAfterItsSeconds()
    {
        bool done = false;
        Timer.Delay(0.5f, () => done = true);
        // Fourteen frames must add up to less than 0.5 seconds of simulated time, so the callback
        // must not have fired yet.
        EngineRunner.RunFrames(14);
        Assert.False(done);
        Assert.True(EngineRunner.RunUntil(() => done, 5));
        Assert.True(Time.time >= 0.5f);
    }

    [Fact]
    public void ControlledDelayStopsAndRestarts()
    {
        int calls = 0;
        var stopped = Timer.DelayControlled(0.2f, () => calls += 100);
        // If Stop did not cancel this delay, its +100 would show up in calls.
        stopped.Stop();
        var control = Timer.DelayControlled(0.5f, () => calls++);
        EngineRunner.RunFrames(10);
        // Restart after 10 frames starts the 0.5 second countdown again, so 5 more frames are
        // still short of it and calls stays 0.
        control.Restart();
        EngineRunner.RunFrames(5);
        Assert.Equal(0, calls);
        Assert.True(EngineRunner.RunUntil(() => calls == 1, 20));
        // Restarting after the callback has fired schedules it once more, so calls reaches 2. The
        // 30 extra frames then show it does not repeat by itself.
        control.Restart();
        Assert.True(EngineRunner.RunUntil(() => calls == 2, 20));
        EngineRunner.RunFrames(30);
        Assert.Equal(2, calls);
    }

    [Fact]
    public void WaitWhileAndEndOfFrame()
    {
        int polls = 0, slow = 0;
        // WaitWhile polls the predicate until it is false. ++polls < 3 is true at 1 and 2 and
        // false at 3, so polls stops at 3.
        Timer.WaitWhile(() => ++polls < 3);
        // This overload polls every 0.5 seconds: after six frames slow is still 1, and only after
        // 40 more frames does it reach 3.
        Timer.WaitWhile(null, () => ++slow < 3, 0.5f);
        var order = "";
        Timer.WaitForEndOfFrame(() => order += "end");
        CoroutineHelper.StartCoroutineWrapper(Steps(() => order += "co,"));
        // In one frame the coroutine runs once when started and once during the frame, and the
        // WaitForEndOfFrame callback comes after both.
        EngineRunner.RunFrame();
        Assert.Equal("co,co,end", order);
        EngineRunner.RunFrames(5);
        Assert.Equal(3, polls);
        Assert.Equal(1, slow);
        EngineRunner.RunFrames(40);
        Assert.Equal(3, slow);
    }

    [Fact]
    public void CoroutineHelperStartsAndStops()
    {
        int n = 0;
        var steps = Steps(() => n++);
        CoroutineHelper.StartCoroutineWrapper(steps);
        EngineRunner.RunFrames(2);
        // Stopping uses the same IEnumerator instance; n is 3 from the start step plus two frames,
        // and the two frames after the stop add nothing.
        CoroutineHelper.StopCoroutineWrapper(steps);
        EngineRunner.RunFrames(2);
        Assert.Equal(3, n);
        var list = new List<int> { 1, 2 };
        // IterateSimple runs the enumerable to its end at once, without waiting out the 10 second
        // WaitForSeconds, so both Adds have happened by the assert.
        CoroutineHelper.IterateSimple(Iterate(list));
        Assert.Equal(new[] { 1, 2, 3, 4 }, list);
    }

    static IEnumerable Iterate(List<int> list)
    {
        list.Add(3);
        yield return new WaitForSeconds(10f);
        list.Add(4);
    }

    [Fact]
    public void UpdateHelperCallsEachFrame()
    {
        int n = 0;
        Action count = () => n++;
        UpdateHelper.OnUpdate += count;
        EngineRunner.RunFrames(3);
        UpdateHelper.OnUpdate -= count;
        EngineRunner.RunFrame();
        Assert.Equal(3, n);
    }

    [Fact]
    public void DelayCallAndPlayAnimation()
    {
        var go = new GameObject("anim");
        var mb = go.AddComponent<ALNOMEX.CancelableBehaviour>();
        var anim = go.AddComponent<Animation>();
        string seen = "";
        // PlayAnimation starts the clip at once but reports completion only on the next frame, so
        // the 0.1 second delay lands later. Debug.logs must stay empty throughout.
        GameObjectUtils.DelayCall(mb, 0.1f, () => seen += "delay;");
        GameObjectUtils.PlayAnimation(mb, anim, () => seen += "played;");
        Assert.True(anim.isPlaying);
        Assert.Equal("", seen);
        EngineRunner.RunFrame();
        Assert.Equal("played;", seen);
        Assert.True(EngineRunner.RunUntil(() => seen == "played;delay;", 10));
        Assert.Empty(Debug.logs);
    }
}
