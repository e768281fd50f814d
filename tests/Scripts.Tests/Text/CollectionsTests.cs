/*
 * Tests a set of collection helpers: a keyed holder of combined delegates, a read-only dictionary
 * wrapper that throws a chosen message, a bag that creates keys when they are read, and a list
 * that raises an event on each change. It also covers predicate combinators, dictionary set
 * operations, object maps read with invariant conversion, and small extensions on arrays, vectors
 * and delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNOMEX;
using NorleTia.Collections;
using UnityEngine;
using Xunit;
using D = System.Collections.Generic.Dictionary<string, int>;

public class CollectionsTests
{
    [Fact]
    public void NamedListenersAddUpAndRemove()
    {
        // Listeners added under one name are combined into one delegate, so a single call runs
        // every one of them.
        var holder = new NamedDelegateHolder<Action<int>>();
        var sum = 0;
        Action<int> add = i => sum += i, twice = i => sum += 2 * i;
        holder.AddListener("hit", add);
        holder.AddListener("hit", twice);
        holder.GetListener("hit")(1);
        Assert.True(holder.RemoveListener("hit", add));
        holder.GetListener("hit")(10);
        // The first call adds 1 + 2 = 3. Once add is removed, the call with 10 adds only 2 * 10 =
        // 20, for 23 in all.
        Assert.Equal(23, sum);
        Assert.True(holder.RemoveListener("hit", twice));
        // Removing the last listener leaves no delegate at all. Removing it again returns false.
        Assert.Null(holder.GetListener("hit"));
        Assert.False(holder.RemoveListener("hit", twice));
        // A type argument that is not a delegate fails in the type's static initializer, so the
        // InvalidOperationException reaches the caller wrapped in TypeInitializationException.
        var e = Assert.Throws<TypeInitializationException>(() => new NamedDelegateHolder<string>());
        Assert.IsType<InvalidOperationException>(e.InnerException);
    }

    [Fact]
    public void ReadOnlyDictionaryReadsAndRefusesWrites()
    {
        var ro = new ReadOnlyDictionary<string, int>(new D { { "a", 1 } }, "no");
        Assert.True(ro["a"] == 1 && ro.ContainsKey("a") && ro.IsReadOnly && ro.Count == 1);
        var copy = new KeyValuePair<string, int>[2];
        // CopyTo starts at the given offset, so slot 0 stays empty and the pair lands in slot 1.
        ro.CopyTo(copy, 1);
        Assert.Equal("a", copy[1].Key);
        Assert.Equal("a", ro.Single().Key);
        foreach (var write in new Action[] { () => ro.Add("b", 2), () => ro["a"] = 2, ro.Clear })
            Assert.Equal("no", Assert.Throws<InvalidOperationException>(write).Message);
        Assert.Throws<ArgumentNullException>(() => new ReadOnlyDictionary<string, int>(null, null));
    }

    [Fact]
    public void BagsAndObservableLists()
    {
        var bag = new PropertyBag<string, int>();
        // Reading a missing key gives the default 0 and also adds the key, which is why
        // ContainsKey is true afterwards.
        Assert.Equal(0, bag["x"]);
        Assert.True(bag.ContainsKey("x"));
        bag["x"] = 3;
        bag["y"] = 4;
        Assert.Equal(7, bag["x"] + bag["y"]);
        var list = new ObservableList<int>();
        var changes = 0;
        list.OnChanged += l => changes++;
        // The list goes [3], then [3,1,2], [9,3,1,2], [1,2,3,9], [9,3,2,1], [8,3,2,1] and finally
        // [8,3,2]. That is seven changes, with AddRange counted once.
        list.Add(3); list.AddRange(new[] { 1, 2 }); list.Insert(0, 9); list.Sort(); list.Reverse(); list[0] = 8; list.Remove(1);
        Assert.Equal(new[] { 8, 3, 2 }, list);
        list.RemoveAt(0); list.RemoveAll(i => i > 2); list.Clear();
        // The three calls above bring the count to 10, so each of them, including RemoveAll and
        // Clear, fires one event.
        Assert.Equal(10, changes);
    }

    [Fact]
    public void PredicatesCombine()
    {
        Predicate<int> even = i => i % 2 == 0, big = i => i > 10;
        var s = string.Concat(new[] { 12, 4, 11, 3 }.Select(i =>
            $"{B(Predicates<int>.TrueForAll(even, big)(i))}{B(Predicates<int>.TrueForAny(even, big)(i))}" +
            $"{B(Predicates<int>.FalseForAll(even, big)(i))}{B(Predicates<int>.FalseForAny(even, big)(i))} "));
        // The four digits for each number are TrueForAll, TrueForAny, FalseForAll and FalseForAny.
        // 12 passes both predicates and gives 1100. 4 and 11 pass exactly one and give 0101. 3
        // passes neither and gives 0011.
        Assert.Equal("1100 0101 0101 0011 ", s);
        // With no predicates at all, TrueForAll holds for any value.
        Assert.True(Predicates<int>.TrueForAll()(0));
    }

    static int B(bool b) => b ? 1 : 0;

    [Fact]
    public void DictionaryHelpers()
    {
        D one = new D { { "a", 1 }, { "b", 2 } }, other = new D { { "b", 3 }, { "c", 4 } };
        // Reflect swaps keys and values, so the value 2 now maps to "b".
        Assert.Equal("b", DictionaryHelper.Reflect(one)[2]);
        // Only the shared key "b" is kept. The flag picks whose value it gets: true keeps the
        // first dictionary's 2, false takes the second's 3.
        Assert.Equal(2, DictionaryHelper.Intersection(one, other, true)["b"]);
        Assert.Equal(3, DictionaryHelper.Intersection(one, other, false).Single().Value);
        Assert.Equal(2, DictionaryHelper.Union(one, other, true)["b"]);
        // With false, the second dictionary wins on "b", giving a=1, b=3, c=4, which sum to 8.
        Assert.Equal(8, DictionaryHelper.Union(one, other, false).Sum(p => p.Value));
        Assert.Equal("a", DictionaryHelper.Subtract(one, other).Single().Key);
        // Each value of the first map is looked up as a key in one. "x" → "a" → 1 is kept, while
        // "z" has no match and is dropped.
        var linked = DictionaryHelper.LinkWithKey(new Dictionary<string, string> { { "x", "a" }, { "y", "z" } }, one);
        Assert.Equal(1, linked.Single().Value);
        Assert.Equal(2, DictionaryHelper.ToList(one).Count);
        // GetValue returns the default without storing it, so "q" is still missing on the next
        // line.
        Assert.Equal(9, one.GetValue("q", 9));
        Assert.Equal(5, one.GetCachedValue("q", () => 5));
        // GetCachedValue stored 5 on the first call, so the second factory is never used.
        Assert.Equal(5, one.GetCachedValue("q", () => 6));
        // List subtraction removes every copy of an element found in the second list, so both 2s
        // go.
        Assert.Equal(new[] { 1 }, new List<int> { 1, 2, 2 }.Subtract(new List<int> { 2, 3 }));
    }

    [Fact]
    public void ObjectMapsConvertInvariantly()
    {
        var map = new Dictionary<string, object> { { "i", 7 }, { "l", 5L }, { "s", "12" }, { "d", 1.5 }, { "f", 2.5f }, { "big", 1L << 40 }, { "o", new object() }, { "n", null } };
        // The double comes out as "1.5" whatever the culture, and a null value gives the supplied
        // default "x".
        Assert.Equal("1.5 7 x", map.GetStringValue("d") + " " + map.GetStringValue("i") + " " + map.GetStringValue("n", "x"));
        Assert.Equal(12 + 5 + 7, map.GetLongValue("s") + map.GetLongValue("l") + map.GetIntValue("i"));
        // The string "12" is parsed, and a plain object that cannot be converted counts as 0.
        Assert.Equal(12 + 5, map.GetIntValue("s") + map.GetIntValue("l") + map.GetIntValue("o"));
        // 2^40 does not fit in an int, and the conversion throws rather than truncating.
        Assert.Throws<OverflowException>(() => map.GetIntValue("big"));
        float f; double d;
        Assert.True(map.TryGetSingleValue("d", out f) && f == 1.5f && map.TryGetDoubleValue("f", out d) && d == 2.5);
        // A non-string object is refused by TryGetStringValue, and a missing key makes every
        // TryGet return false.
        Assert.False(map.TryGetDoubleValue("o", out d) || map.TryGetSingleValue("none", out f) || map.TryGetStringValue("o", out _));
    }

    [Fact]
    public void ExtensionCollectionHelpers()
    {
        var sum = 0;
        new[] { 1, 2 }.ForEach(i => sum += i);
        Assert.Equal(3, sum);
        var v = new Vector2(1, 1);
        // The neighbors of (1,1) come in the order y−1, x+1, y+1, x−1.
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(2, 1), new Vector2(1, 2), new Vector2(0, 1) }, v.GetNeighbors4());
        var n8 = v.GetNeighbors8(2, 3).ToList();
        // The steps are 2 on x and 3 on y. The list starts straight above at (1,1−3), reaches
        // (1+2,1+3) at index 3 and ends at (1−2,1−3) at index 7.
        Assert.True(n8[0] == new Vector2(1, -2) && n8[3] == new Vector2(3, 4) && n8[7] == new Vector2(-1, -2));
        int e;
        // Both an empty array and a null array give false.
        Assert.False(new int[0].TryGetRandomElement(out e) || ((int[])null).TryGetRandomElement(out e));
        Assert.Equal(7, new List<int>().GetRandomElement(7));
        // 200 draws are expected to hit each of the three elements at least once.
        var picks = Enumerable.Range(0, 200).Select(i => new[] { 1, 2, 3 }.GetRandomElement()).Distinct().OrderBy(i => i);
        Assert.Equal(new[] { 1, 2, 3 }, picks);
        Assert.True("".IsNullOrEmpty() && ((string)null).IsNullOrEmpty() && new int[0].IsNullOrEmpty() && !new[] { 1 }.IsNullOrEmpty());
        CancelAction act = null;
        // Fire on a null delegate does nothing. On a real delegate it invokes it, which resets
        // sum.
        act.Fire();
        act = () => sum = 0;
        act.Fire();
        Assert.Equal(0, sum);
    }
}
