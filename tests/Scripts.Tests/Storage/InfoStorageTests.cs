/*
 * Tests InfoStorage and InfoNode, two key-value stores with nested children. InfoStorage is a view
 * over a caller's string dictionary. A child's keys are stored flat in that same dictionary under
 * "parent." plus the key, so several views can share one dictionary. InfoNode is an in-memory tree
 * that Store writes to a BinaryWriter and Restore reads back from a BinaryReader.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xunit;

public class InfoStorageTests
{
    [Fact]
    public void ChildrenLiveUnderTheirPrefix()
    {
        var data = new Dictionary<string, string>();
        var root = new InfoStorage(data);
        var hero = root.CreateChild("hero");
        hero.SetValue("level", 4);
        hero.CreateChild("bag").SetValue("gold", 9);
        root.SetValue("heroic", "yes");

        // The child's int is stored in the shared dictionary as the text "4", under the key built
        // from the child's name, a dot and the key.
        Assert.Equal("4", data["hero.level"]);
        Assert.Equal(9, root.GetChild("hero").GetChild("bag").GetInt32("gold"));
        Assert.Null(root.GetChild("none"));
        // "bag" appears next to "bag.gold" because creating a child also writes a key for the
        // child itself. "heroic" is left out even though it starts with "hero", since only keys
        // under "hero." belong to this child.
        Assert.Equal(new[] { "bag", "bag.gold", "level" }, hero.GetKeys().OrderBy(k => k));
        // CreateChild on a name that already exists gives back a view over the data already there,
        // not an empty child.
        Assert.Equal(4, root.CreateChild("hero").GetInt32("level"));
        Assert.Equal(9, root.ToInfoNode().GetChild("hero").GetChild("bag").GetInt32("gold"));

        // Removing the child drops its own key and every "hero."-prefixed key, and reports true
        // only the first time. "heroic" survives because it has no dot after "hero".
        Assert.True(root.RemoveChild("hero"));
        Assert.False(root.RemoveChild("hero"));
        Assert.Equal(new[] { "heroic" }, data.Keys);
    }

    [Fact]
    public void ReadOnlyStorageRefusesWrites()
    {
        var data = new Dictionary<string, string> { { "a", "True" }, { "a.x", "1" } };
        var storage = new InfoStorage(data, null, true);
        var child = storage.GetChild("a");
        Assert.Equal(1, child.GetInt32("x"));
        Assert.True(child.ReadOnly);
        Assert.Throws<InvalidOperationException>(() => child.SetValue("x", 2));
        Assert.Throws<InvalidOperationException>(() => storage.Remove("a"));
        Assert.Throws<InvalidOperationException>(() => storage.CreateChild("b"));
        Assert.Throws<InvalidOperationException>(() => storage.GetChild("a", false));
        Assert.Throws<InvalidOperationException>(() => storage.RemoveChild("a"));
        // None of the refused calls above changed the dictionary.
        Assert.Equal(2, data.Count);
        // An empty key is refused with ArgumentNullException, not with a plain ArgumentException.
        Assert.Throws<ArgumentNullException>(() => storage.GetString(""));
        Assert.Throws<ArgumentException>(() => new InfoStorage(null));
        // A dictionary that is itself read-only is refused when the storage is constructed.
        Assert.Throws<ArgumentException>(() => new InfoStorage(new ReadOnlyDictionary<string, string>(data)));
    }

    [Fact]
    public void InfoNodeTreeOutlivesStoreAndRestore()
    {
        var tree = new InfoNode();
        tree.SetValue("name", "hero");
        tree.CreateChild("bag").CreateChild("left").SetValue("gold", 9);
        var stream = new MemoryStream();
        tree.Store(new BinaryWriter(stream));

        stream.Position = 0;
        var copy = new InfoNode();
        // This stale value checks that Restore replaces the node's contents instead of merging
        // into them.
        copy.SetValue("stale", 1);
        copy.Restore(new BinaryReader(stream));
        Assert.Equal("hero", copy.GetString("name"));
        Assert.Equal(9, copy.GetChild("bag").GetChild("left").GetInt32("gold"));
        Assert.False(copy.Contains("stale"));
        // The name already holds a value, so creating a child with that name throws.
        Assert.Throws<InvalidOperationException>(() => copy.CreateChild("name"));
    }
}
