/*
 * Runs VKWallPhotoSaver against the local VkApi stub that VkApiServer starts, and pumps the engine
 * loop with EngineRunner. The constructor makes sure the stub runs, resets to the default Linux
 * scene and initialises app "42". LogIn pastes the line the stub's login page returns for user
 * 104. Save waits for the saver's static OnComplete event and hands back the finished saver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityVKPluginNS;
using Xunit;

// VKWallPhotoSaver through VKSdk.instance on this machine, against stubs/VkApi.
public class WallPhotoSaverTests
{
    public WallPhotoSaverTests()
    {
        // This has to run before the reset so that UNITY_URL_MAP already points the VK hosts at
        // the stub.
        VkApiServer.Start();
        VkSdkReset.Scene();
        VKSdk.instance.Init("42", new[] { "photos", "wall" });
    }

    static void LogIn()
    {
        VKSdk.instance.Authorize(new[] { "photos", "wall" });
        MockPlatformTests.Login(VkApiServer.Authorize(104));
    }

    static VKWallPhotoSaver Save(byte[] picture)
    {
        VKWallPhotoSaver done = null;
        Action<VKWallPhotoSaver> onComplete = s => done = s;
        // OnComplete is static, so the handler is removed afterwards; otherwise it would also fire
        // for savers in later tests.
        VKWallPhotoSaver.OnComplete += onComplete;
        var saver = new VKWallPhotoSaver(picture);
        saver.StartLoading();
        // Frames are pumped until the callback fires, with a limit of 3000.
        Assert.True(EngineRunner.RunUntil(() => done != null, 3000));
        VKWallPhotoSaver.OnComplete -= onComplete;
        Assert.Same(saver, done);
        return saver;
    }

    [Fact]
    public void PhotoIsSavedAndGoesOnTheWall()
    {
        LogIn();
        var saver = Save(new byte[] { 137, 80, 78, 71, 1, 2 });
        Assert.True(saver.isCompletedSuccessful);
        // The attachment has to name owner 104 from LogIn and a numeric photo id.
        Assert.Matches(@"^photo104_\d+$", saver.attachmentStr);

        // Posting that attachment shows that the stub accepts the saved photo.
        var post = MockPlatformTests.Call("wall.post", new Dictionary<string, string> { { "attachments", saver.attachmentStr } });
        Assert.Null(post.error);
        Assert.True(post.response.json["post_id"].AsInt > 0);
    }

    [Fact]
    public void FailuresEndWithErrorAndLoadingStartsOnce()
    {
        var png = new byte[] { 137, 80, 78, 71, 1, 2 };
        // No LogIn here, so the save ends with a "not authorized" error.
        var saver = Save(png);
        Assert.False(saver.isCompletedSuccessful);
        Assert.Contains("not authorized", saver.error.errorMessage);
        int completions = 0;
        Action<VKWallPhotoSaver> count = s => completions++;
        VKWallPhotoSaver.OnComplete += count;
        // A second StartLoading on a finished saver raises no OnComplete and only logs an error
        // containing "only once".
        saver.StartLoading();
        EngineRunner.RunFrames(5);
        VKWallPhotoSaver.OnComplete -= count;
        Assert.Equal(0, completions);
        Assert.Contains(Debug.logs, l => l.type == LogType.Error && l.message.Contains("only once"));

        LogIn();
        // An empty picture fails even after login, and the logged exception shows the reply has no
        // "photo" key.
        Assert.False(Save(new byte[0]).isCompletedSuccessful);
        Assert.Contains(Debug.logs, l => l.type == LogType.Exception && l.message.Contains("key not found in json: photo"));
    }
}
