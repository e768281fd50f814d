/*
 * Tests the hierarchy helpers on a chain root, a, b that is built fresh for each test. Covered are
 * path and trace strings, child creation, activation, lookups, coordinate conversion between
 * transforms, and recursive walks.
 */
using System.Linq;
using ALNOMEX;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class HierarchyTests
{
    readonly GameObject root, a, b;

    public HierarchyTests()
    {
        EngineRunner.Reset();
        root = new GameObject("root");
        a = new GameObject("a");
        b = new GameObject("b");
        a.transform.parent = root.transform;
        b.transform.parent = a.transform;
    }

    [Fact]
    public void GameObjectUtilsWalkAndBuild()
    {
        b.SetActive(false);
        Assert.Equal("root/a/b", b.GetHierarchyPath());
        // Each depth adds four spaces of indent, and each name is followed by that object's
        // activeSelf.
        Assert.Equal("root:True\n    a:True\n        b:False\n", root.transform.GetChildrenTrace(true));
        root.layer = 3;
        var prefab = new GameObject("p");
        prefab.transform.localPosition = new Vector3(5, 0, 0);
        new GameObject("pc").transform.parent = prefab.transform;
        var reset = root.AddChild(prefab);
        // The one-argument call zeroes the copy's local position and leaves its child on layer 0.
        // With false and true, the copy keeps (5, 0, 0) and its child takes root's layer 3.
        var kept = root.AddChild(prefab.transform, false, true).gameObject;
        Assert.Equal(Vector3.zero, reset.transform.localPosition);
        Assert.Equal(new Vector3(5, 0, 0), kept.transform.localPosition);
        Assert.Equal(0, reset.transform.GetChild(0).gameObject.layer);
        Assert.Equal(3, kept.transform.GetChild(0).gameObject.layer);
        // a plus the two copies.
        Assert.Equal(3, root.transform.GetChildren().Count);
        GameObjectUtils.SetChildrenActive(root.transform, false);
        Assert.False(kept.activeSelf);
        GameObjectUtils.ClearChildren(root);
        Assert.Equal(0, root.transform.childCount);
    }

    [Fact]
    public void LookupsAndSwitch()
    {
        var anim = root.AddComponent<Animation>();
        root.tag = "Player";
        Assert.Same(anim, GameObjectUtils.GetObjectWithTag<Animation>("Player"));
        Assert.Same(anim, b.transform.FindComponentInParents<Animation>());
        // The search starts at the parent, so root's own Animation is not found from root.
        Assert.Null(root.transform.FindComponentInParents<Animation>());
        a.SwitchActive();
        Assert.False(a.activeSelf);
    }

    [Fact]
    public void TransformUtilsConvertAndSet()
    {
        var from = new GameObject("from").transform;
        var to = new GameObject("to").transform;
        from.localPosition = new Vector3(1, 0, 0);
        to.localPosition = new Vector3(0, 2, 0);
        to.localScale = new Vector3(2, 2, 2);
        // Worked: (1, 1, 0) in from is world (2, 1, 0). Subtracting to's (0, 2, 0) and dividing by
        // its scale 2 gives (1, -0.5, 0).
        Assert.Equal(new Vector3(1, -0.5f, 0), TransformUtils.ConvertPoint(new Vector3(1, 1, 0), from, to));
        var box = new Bounds(Vector3.zero, new Vector3(2, 2, 2));
        var both = TransformUtils.ConvertBounds(box, from, to);
        Assert.Equal(new Vector3(0.5f, -1, 0), both.center);
        Assert.Equal(Vector3.one, both.size);
        // The one-transform form treats the box as world space: centre (0, 0, 0) becomes ((0 - 0)
        // / 2, (0 - 2) / 2, 0).
        Assert.Equal(new Vector3(0, -1, 0), TransformUtils.ConvertBounds(box, to).center);
        var mirror = new GameObject("mirror").transform;
        mirror.localScale = new Vector3(-1, 1, 1);
        // A negative scale must not yield a negative size.
        Assert.Equal(new Vector3(2, 2, 2), TransformUtils.ConvertBounds(box, from, mirror).size);
        Assert.Equal(new Vector3(2, 2, 2), TransformUtils.ConvertBounds(box, mirror).size);
        from.parent = to;
        from.SetGlobalPosX(4);
        from.SetGlobalPosY(0);
        // Parenting keeps world (1, 0, 0). World (4, 0) in to is ((4 - 0) / 2, (0 - 2) / 2) = (2,
        // -1).
        Assert.Equal(new Vector3(2, -1, 0), from.localPosition);
        from.localScale = new Vector3(2, -3, 1);
        from.Flip(true, false);
        // x ends negative, and y, negative before, ends positive even though its flag is false.
        Assert.Equal(new Vector3(-2, 3, 1), from.localScale);
        from.Scale(0.5f);
        Assert.Equal(new Vector3(-1, 1.5f, 0.5f), from.localScale);
        Assert.Equal(2, b.transform.GetHierarchyDepth());
    }

    [Fact]
    public void UnityExtensionWalksAndTests()
    {
        var a2 = new GameObject("a2");
        a2.transform.parent = root.transform;
        // Depth-first, with the start included by default; false leaves it out.
        Assert.Equal(new[] { "root", "a", "b", "a2" }, root.transform.AllSubTransforms().Select(t => t.name));
        Assert.Equal(new[] { "a", "b", "a2" }, root.transform.AllSubTransforms(false).Select(t => t.name));
        b.SetActive(false);
        root.SetLayerRecursively(5);
        Assert.Equal(5, b.layer);
        Assert.True(typeof(CancelableBehaviour).IsChildOf(typeof(MonoBehaviour)));
        // The same type counts as its own child, while an interface does not.
        Assert.True(typeof(Pool).IsChildOf(typeof(Pool)));
        Assert.False(typeof(MonoBehaviour).IsChildOf(typeof(CancelableBehaviour)));
        Assert.False(typeof(Pool).IsChildOf(typeof(object)));
        Assert.False(typeof(CancelableBunch).IsChildOf(typeof(ICancelable)));
        var r = new Rect(0, 0, 10, 10);
        Assert.True(r.Intersect(new Rect(9, 9, 5, 5)));
        // Rects that only share the edge x = 10 do not intersect.
        Assert.False(r.Intersect(new Rect(10, 0, 5, 5)));
    }
}
