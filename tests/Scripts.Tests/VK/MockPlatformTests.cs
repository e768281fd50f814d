/*
 * Drives VKSdk on the mock platform against the VkApi stub server, which is started fresh for each
 * test. Text and clicks are queued on GuiScreen, and the next EngineRunner.RunFrame feeds them to
 * the SDK's screens. Call waits for a request by running frames until its callback fires, and
 * fails the test if 2000 passes first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityVKPluginNS;
using Xunit;

// VKSdk on this machine picks VKMockPlatform, which talks HTTP to stubs/VkApi through UNITY_URL_MAP.
public class MockPlatformTests
{
    public MockPlatformTests()
    {
        VkApiServer.Start();
        VkSdkReset.Scene();
    }

    // types the line into the login screen's first field and presses login
    internal static void Login(string line)
    {
        // The input is queued between two frames, so it is the second frame that handles it.
        EngineRunner.RunFrame();
        GuiScreen.QueueText(line);
        GuiScreen.QueueClick("login");
        EngineRunner.RunFrame();
    }

    internal static (VKResponse response, VKError error) Call(string method, Dictionary<string, string> args = null)
    {
        (VKResponse, VKError) result = default;
        bool done = false;
        VKSdk.instance.Request(method, args, (r, e) => { result = (r, e); done = true; });
        // RunUntil returns false if the callback has not fired within 2000, and that fails the
        // assertion.
        Assert.True(EngineRunner.RunUntil(() => done, 2000));
        return result;
    }

    [Fact]
    public void GameLogsInCallsTheApiSharesAndLogsOut()
    {
        var sdk = VKSdk.instance;
        bool? inited = null, authorized = null;
        VKAccessToken token = null;
        sdk.OnInitComplete += (ok, t) => inited = ok;
        sdk.OnAuthComplete += (ok, t) => { authorized = ok; token = t; };

        sdk.Init("42", new[] { "friends", "wall" });
        // On this platform Init completes at once, without running any frame.
        Assert.True(inited);
        Assert.True(sdk.initialized);
        sdk.Authorize(new[] { "friends", "wall" });
        // Clicking "get token" opens the authorization URL, which carries the app id and the
        // permissions joined with commas.
        GuiScreen.QueueClick("get token");
        EngineRunner.RunFrame();
        Assert.Contains("client_id=42", Application.openedURLs[0]);
        Assert.Contains("scope=friends,wall", Application.openedURLs[0]);

        // The stub returns a line holding access_token and user_id for user 103, and Login types
        // that line into the login screen.
        var answer = VkApiServer.Authorize(103);
        Login(answer);
        Assert.True(authorized);
        Assert.Equal("103", token.userId);
        Assert.Contains("access_token=" + token.accessToken + "&", answer);
        Assert.Same(token, sdk.accessToken);

        var (response, error) = Call("users.get", new Dictionary<string, string> { { "fields", "sex" } });
        Assert.Null(error);
        Assert.Equal("Petr", response.json[0]["first_name"].Value);
        Assert.Equal(2, response.json[0]["sex"].AsInt);

        VKShareDialogResult shared = null;
        sdk.OpenShareDialog(new Dictionary<string, string> { { "text", "join us" } }, r => shared = r);
        // The mock share dialog answers "cancelled" straight away.
        Assert.Equal("cancelled", shared.status);

        sdk.ForceLogout();
        Assert.False(sdk.isLoggedIn);
        // Once logged out, requests fail with "not authorized".
        Assert.Contains("not authorized", Call("users.get").error.errorMessage);
    }

    [Fact]
    public void RefusalsComeBackAsErrors()
    {
        var sdk = VKSdk.instance;
        int inits = 0;
        bool? authorized = null;
        sdk.OnInitComplete += (ok, t) => inits++;
        sdk.OnAuthComplete += (ok, t) => authorized = ok;
        sdk.Init("42", new[] { "friends" });
        sdk.Init("42", new[] { "friends" });
        // A second Init does not raise OnInitComplete again.
        Assert.Equal(1, inits);
        sdk.Authorize(new[] { "friends" });
        EngineRunner.RunFrame();
        GuiScreen.QueueClick("cancel");
        EngineRunner.RunFrame();
        // Cancelling the login screen reports a failed authorization.
        Assert.False(authorized);
        Assert.Contains("not authorized", Call("friends.get").error.errorMessage);

        sdk.Authorize(new[] { "friends" });
        Login(VkApiServer.Authorize());
        var unknown = Call("users.nothing", new Dictionary<string, string> { { "text", "a b&c=d" } }).error.errorMessage;
        Assert.Contains("Unknown method", unknown);
        // The spaces, & and = in the argument reach the server unchanged and come back in the
        // error as a JSON key and value.
        Assert.Contains("{\"key\":\"text\",\"value\":\"a b&c=d\"}", unknown);

        sdk.Authorize(new[] { "friends" });
        Login("access_token=bad&user_id=101");
        // A made-up token is accepted locally, and the server rejects it on the first call.
        Assert.True(sdk.isLoggedIn);
        Assert.Contains("invalid access_token", Call("friends.get").error.errorMessage);
    }
}
