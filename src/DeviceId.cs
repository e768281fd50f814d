using System;
using System.Text;
using ALNOMEX;
using UnityEngine;

/// <summary>
/// Outdated device ID getter.
/// Do not change this class at all, so clients would keep their
/// device-specific stuff (like client keys in cloud apis).
/// </summary>
public static class DeviceId
{
    static readonly string[] invalidDeviceId = new[]
    {
        "cd9e459ea708a948d5c2f5a6ca8838cf",
        "21371d265b5711b289344b479f583909",
        "a739e25e1b02fac2c9d8f5d10fbc8856",
        "5284047f4ffb4e04824a2fd1d1f0cd62",
        "n/a"
    };

    public static readonly string id = GetDeviceId();

    static bool IsValidDeviceId(string id)
    {
        if (string.IsNullOrEmpty(id)) return false;

        if (ArrayHelper.Exists(invalidDeviceId, id))
            return false;

        return true;
    }

    static string GetDeviceId()
    {
        var unityId = SystemInfo.deviceUniqueIdentifier;
        if (IsValidDeviceId(unityId))
            return unityId;

        return MakeDeviceId();
    }

    static string MakeDeviceId()
    {
        // do not cache it, it's rarely used and easy to compute
        var builder = new StringBuilder();
        builder.Append(Application.platform);

        if (Application.isMobilePlatform)
        {
            builder.Append(SystemInfo.deviceUniqueIdentifier);
            builder.Append(Math.Max(Screen.width, Screen.height));
            builder.Append(Math.Min(Screen.width, Screen.height));
            builder.Append(Screen.dpi);
            builder.Append(SystemInfo.deviceModel);
        }

        builder.Append(SystemInfo.graphicsDeviceName);
        builder.Append(SystemInfo.graphicsDeviceVendor);
        builder.Append(SystemInfo.graphicsMemorySize);
        builder.Append(SystemInfo.processorCount);
        builder.Append(SystemInfo.processorType);
        builder.Append(SystemInfo.systemMemorySize);

        return "G-" + Digest.MD5(builder.ToString());
    }
}
