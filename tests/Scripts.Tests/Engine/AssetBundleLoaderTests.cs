/*
 * Exercises asset loading against real files in a fresh temporary data folder: zip archives are
 * written as bundles under StreamingAssets, plain files go under Resources, and assets.json lists
 * the bundles to load. Each test writes its files first. Refresh then runs the loader's coroutine
 * to completion through the engine runner, collecting its status and progress callbacks into
 * status and data. The static loader lookups are checked afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using ALNOMEX;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class AssetBundleLoaderTests
{
    /// <summary>
    /// Unique per test instance, so tests never share bundle files; the constructor makes it
    /// Application.dataPath.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "ab-" + Guid.NewGuid().ToString("N"));
    readonly List<string> status = new List<string>();
    /// <summary>
    /// Progress pairs in callback order. For the first test, sizes 30 and 70 give (100, 30) then
    /// (100, 100): the total comes first and the running sum second.
    /// </summary>
    readonly List<(double, double)> data = new List<(double, double)>();

    public AssetBundleLoaderTests()
    {
        EngineRunner.Reset();
        Application.dataPath = dir;
        Directory.CreateDirectory(Path.Combine(dir, "StreamingAssets"));
        Directory.CreateDirectory(Path.Combine(dir, "Resources"));
    }

    void Bundle(string file, string entry, byte[] bytes)
    {
        using (var zip = ZipFile.Open(Path.Combine(dir, "StreamingAssets", file), ZipArchiveMode.Create))
        using (var s = zip.CreateEntry(entry).Open())
            s.Write(bytes, 0, bytes.Length);
    }

    void Json(string text)
    {
        // Tests write JSON with single quotes to avoid escaping, and each one is swapped for a
        // double quote here.
        File.WriteAllText(Path.Combine(dir, "StreamingAssets", "assets.json"), text.Replace('\'', '"'));
    }

    /// <summary>
    /// Runs after only once the runner has finished the yielded routine, which lets Refresh know
    /// when loading is done.
    /// </summary>
    static IEnumerator Then(IEnumerator routine, Action after)
    {
        yield return routine;
        after();
    }

    void Refresh()
    {
        bool done = false;
        CoroutineHelper.StartCoroutineWrapper(Then(AssetBundleLoader.RefreshAssets(status.Add, (t, p) => data.Add((t, p)), 1), () => done = true));
        // Fails the test if the flag is not set within the bound of 50 given to RunUntil. No log
        // entry may appear either, even for a listed bundle that has no file.
        Assert.True(EngineRunner.RunUntil(() => done, 50));
        Assert.Empty(Debug.logs);
    }

    [Fact]
    public void AssetsComeFromBundlesBuiltinsAndResources()
    {
        Bundle("cod.bundle", "Cod.txt", "cod text"u8.ToArray());
        Bundle("eel.bundle", "eel.png", new Texture2D(2, 3, TextureFormat.RGBA32, false).EncodeToPNG());
        Json("[{'name':'cod','url':'cod.bundle','size':30,'crc':0},{'name':'eel','url':'eel.bundle','size':70}]");
        // pike is absent from assets.json and its file has no extension, yet it is expected to
        // load, matched case-insensitively like COD.
        Bundle("pike", "pike.txt", "pike text"u8.ToArray());
        File.WriteAllText(Path.Combine(dir, "Resources", "carp.txt"), "carp text");

        Refresh();

        Assert.Equal(new[] { "Load bundle: cod", "Load bundle: eel" }, status);
        Assert.Equal(new[] { (100.0, 30.0), (100.0, 100.0) }, data);
        Assert.Equal("cod text", AssetBundleLoader.LoadTextAsset("COD").text);
        Assert.Equal(3, AssetBundleLoader.LoadAsset<Texture2D>("eel").height);
        Assert.Equal("pike text", AssetBundleLoader.LoadTextAsset("Pike").text);
        Assert.Equal("carp text", AssetBundleLoader.TryLoadAsset<TextAsset>("carp").text);
        Assert.True(AssetBundleLoader.ContainsAsset("carp"));
        Assert.False(AssetBundleLoader.ContainsAsset("perch"));
        Assert.Null(AssetBundleLoader.TryLoadAsset<TextAsset>("perch"));
        Assert.Throws<ArgumentException>(() => AssetBundleLoader.LoadAsset<TextAsset>("perch"));
    }

    [Fact]
    public void WithoutAssetsJsonNothingLoads()
    {
        Refresh();
        Assert.Empty(status);
        Assert.Empty(data);
    }

    [Fact]
    public void UnloadAllThenRefreshOnAndroid()
    {
        Application.platform = RuntimePlatform.Android;
        Bundle("tuna.bundle", "tuna.txt", "tuna text"u8.ToArray());
        // gone is listed but has no file, so it must be skipped quietly. UnloadAll must then let a
        // second refresh load tuna again.
        Json("[{'name':'gone','url':'gone.bundle','size':1},{'name':'tuna','url':'tuna.bundle','size':5}]");
        Refresh();
        Assert.False(AssetBundleLoader.ContainsAsset("gone"));
        Assert.True(AssetBundleLoader.ContainsAsset("tuna"));
        AssetBundleLoader.UnloadAll();
        Assert.False(AssetBundleLoader.ContainsAsset("tuna"));
        Refresh();
        Assert.Equal("tuna text", AssetBundleLoader.LoadTextAsset("tuna").text);
    }
}
