/*
 * Checks how the device id is chosen, calling the private GetDeviceId by reflection because
 * DeviceId.id is computed once.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class DeviceIdTests
{
    public DeviceIdTests() { EngineRunner.Reset(); }

    static string Make()
    {
        return (string)typeof(DeviceId).GetMethod("GetDeviceId", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }

    // DeviceId.id is made once, at the first touch of the class: nothing else touches it before this
    [Fact]
    public void TheEnginesIdWhereValidElseAHash()
    {
        SystemInfo.deviceUniqueIdentifier = "0f1e2d3c";
        Assert.Equal("0f1e2d3c", DeviceId.id);
        SystemInfo.deviceUniqueIdentifier = "n/a";
        var desktop = Make();
        Assert.Matches("^G-[0-9a-f]{32}$", desktop);
        SystemInfo.deviceUniqueIdentifier = "";
        Screen.width = 1;
        // An empty id and a changed Screen.width give the same desktop hash as "n/a".
        Assert.Equal(desktop, Make());
        Application.platform = RuntimePlatform.Android;
        SystemInfo.deviceUniqueIdentifier = "cd9e459ea708a948d5c2f5a6ca8838cf";
        var phone = Make();
        Assert.NotEqual(desktop, phone);
        Screen.width = 2;
        // On Android the given id is not returned as is, since the result changes with
        // Screen.width.
        Assert.NotEqual(phone, Make());
    }
}
