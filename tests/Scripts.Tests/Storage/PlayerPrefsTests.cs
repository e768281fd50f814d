/*
 * Tests three PlayerPrefs front ends: Device is Unity's own store, and Prefs and SysPrefs are the
 * project's classes, which work alongside the DataVault store. The tests show that writes go to
 * DataVault and leave the device untouched. Reads prefer DataVault and fall back to the device,
 * except for keys marked master-only. UseOnce flags outlive Clear. The constructor and Dispose
 * both clear the prefs, so each test starts and ends empty.
 */
using System;
using UnityEngine;
using Xunit;
using Device = UnityEngine.PlayerPrefs;
using Prefs = ALNOMEX.PlayerPrefs;
using SysPrefs = System.PlayerPrefs;

public class PlayerPrefsTests : IDisposable
{
    public PlayerPrefsTests()
    {
        EngineRunner.Reset();
        Prefs.Clear();
    }

    public void Dispose() { Prefs.Clear(); }

    [Fact]
    public void ValuesAreSetReadAndDeleted()
    {
        // Writes made through SysPrefs can be read through DataVault, and the reverse works too.
        SysPrefs.SetInt("coins", 12);
        SysPrefs.SetString("name", "hero");
        DataVault.SetValue("speed", 1.5f);
        int coins;
        float speed;
        Assert.True(SysPrefs.TryGetInt("coins", out coins));
        Assert.Equal(12, coins);
        Assert.Equal("hero", SysPrefs.GetString("name"));
        Assert.True(SysPrefs.TryGetFloat("speed", out speed));
        Assert.Equal(1.5f, speed);
        // An int set through SysPrefs is stored in DataVault as its text "12".
        Assert.Equal("12", DataVault.GetString("coins"));
        // Nothing written through these classes reached the device store.
        Assert.False(Device.HasKey("coins"));

        SysPrefs.DeleteKey("coins");
        Assert.False(SysPrefs.HasKey("coins"));
        // After the key is deleted, the given default -1 comes back.
        Assert.Equal(-1, SysPrefs.GetInt("coins", -1));
        Assert.True(SysPrefs.HasKey("name"));
    }

    [Fact]
    public void VaultWinsAndDeviceIsReadThroughUnlessMasterOnly()
    {
        Device.SetInt("both", 1);
        DataVault.SetValue("both", 2);
        Device.SetString("device", "old");
        Device.SetFloat("secret", 3f);
        // The device does hold "secret", but a master-only key is never read through from the
        // device, so the lookups below fail.
        Prefs.AddMasterOnlyKeys(new[] { "secret" });

        // The key exists in both stores, and the DataVault value 2 wins over the device value 1.
        Assert.Equal(2, Prefs.GetInt("both"));
        Assert.Equal("old", Prefs.GetString("device"));
        float secret;
        Assert.False(Prefs.TryGetFloat("secret", out secret));
        Assert.False(Prefs.HasKey("secret"));

        Prefs.DeleteKey("device");
        // DeleteKey also removes the key from the device store, so the read that follows finds
        // nothing and gives null.
        Assert.False(Device.HasKey("device"));
        Assert.Null(Prefs.GetString("device"));
    }

    [Fact]
    public void UseOnceOutlivesClear()
    {
        Prefs.SetInt("level", 5);
        Assert.True(Prefs.UseOnce("tutorial"));
        Assert.False(Prefs.UseOnce("tutorial"));
        Prefs.Clear();
        // After Clear, a missing int reads as 0.
        Assert.Equal(0, Prefs.GetInt("level"));
        // The "tutorial" flag is still spent after Clear.
        Assert.False(Prefs.UseOnce("tutorial"));
    }
}
