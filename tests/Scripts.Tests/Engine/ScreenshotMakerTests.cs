/*
 * Checks that a camera shot is written as a PNG of the screen size, and that a failed write
 * returns false and logs an exception.
 */
using System.IO;
using UnityEngine;
using UnityVKPluginNS.Test;
using Xunit;

namespace EngineTests;

public class ScreenshotMakerTests
{
    public ScreenshotMakerTests() { EngineRunner.Reset(); }

    /// <summary>
    /// Reads a big-endian 32-bit int at offset i.
    /// </summary>
    static int At(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

    [Fact]
    public void SavesABlankPngOfTheCameraSize()
    {
        Screen.width = 30;
        Screen.height = 20;
        var camera = new GameObject("cam").AddComponent<Camera>();
        var path = Path.Combine(Application.persistentDataPath, "shot.png");

        Assert.True(ScreenshotMaker.SaveScreenToFile(camera, path));

        var png = File.ReadAllBytes(path);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, png[..8]);
        // Per the PNG format, the IHDR width and height sit at offsets 16 and 20, after the 8-byte
        // signature and the chunk's length and type.
        Assert.Equal((30, 20), (At(png, 16), At(png, 20)));
        Assert.Null(camera.targetTexture);
        Assert.False(ScreenshotMaker.SaveScreenToFile(camera, Path.Combine(path, "no", "dir.png")));
        Assert.Equal(LogType.Exception, Assert.Single(Debug.logs).type);
    }
}
