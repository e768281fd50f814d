/*
 * Drives VKSdk on Android through fakes. AndroidJavaClass records each call with its class name,
 * method and arguments. Reply sends a message to the SDK's game object the way the Java side
 * would. Each test builds a fresh scene for the Android platform.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityVKPluginNS;
using UnityVKPluginNS.Android;
using Xunit;

// VKSdk on Android picks VKAndroidCommunicator; calls go to the Java class, replies come by SendMessage.
public class AndroidTests
{
    /// <summary>
    /// Every recorded call must target this Java class name.
    /// </summary>
    const string Java = "com.gallator.vk.unity.VKUnityCommunicator";

    public AndroidTests()
    {
        VkSdkReset.Scene(RuntimePlatform.Android);
    }

    // the JSON argument of the last call of that Java method
    static JSONNode Sent(string method)
    {
        // Only the latest call of the method is inspected. Its first argument holds the request as
        // a JSON string.
        var call = AndroidJavaClass.calls.FindLast(c => c.method == method);
        Assert.Equal(Java, call.className);
        return JSON.Parse((string)call.args[0]);
    }

    static void Reply(string method, string json)
    {
        VKSdk.instance.monoBehaviour.gameObject.SendMessage(method, json);
    }

    [Fact]
    public void CallsReachJavaAndRepliesReachTheGame()
    {
        var sdk = VKSdk.instance;
        Assert.NotNull(sdk.monoBehaviour.GetComponent<VKAndroidCommunicator>());
        var events = new List<string>();
        // The init callback's token may be null, which is why the expected event text ends in
        // "init True ".
        sdk.OnInitComplete += (ok, t) => events.Add("init " + ok + " " + t?.userId);
        sdk.OnAuthComplete += (ok, t) => events.Add("auth " + ok + " " + t.accessToken);
        sdk.OnReceivedNewToken += t => events.Add("new " + t.accessToken);
        sdk.OnTokenHasExpired += t => events.Add("expired " + t.accessToken);

        sdk.Init("42", new[] { "friends", "wall" });
        Assert.Equal("42", Sent("UnityCall_Init")["app_id"].Value);
        Assert.Equal("wall", Sent("UnityCall_Init")["permissions"][1].Value);
        Reply("Native_OnInitComplete", "{\"success\":true}");
        Assert.True(sdk.initialized);
        // A successful init does not log the user in.
        Assert.False(sdk.isLoggedIn);

        sdk.Authorize(new[] { "friends" });
        Assert.Equal("friends", Sent("UnityCall_Authorize")["permissions"][0].Value);
        Reply("Native_OnAuthComplete", "{\"success\":true,\"access_token\":\"t1\",\"user_id\":\"5\"}");
        Assert.Equal("5", sdk.accessToken.userId);
        Reply("Native_OnReceivedNewToken", "{\"access_token\":\"t2\",\"user_id\":\"5\"}");
        Assert.Equal("t2", sdk.accessToken.accessToken);

        VKResponse response = null;
        sdk.Request("users.get", new Dictionary<string, string> { { "fields", "sex" } }, (r, e) => response = r);
        var sent = Sent("UnityCall_CallAPI");
        Assert.Equal("users.get", sent["method"].Value);
        Assert.Equal("sex", sent["params"]["fields"].Value);
        // The request id is read back from the outgoing JSON, so the reply reaches the right
        // callback.
        Reply("Native_OnApiResponse", "{\"request_id\":" + sent["request_id"].Value + ",\"response\":[{\"id\":5}]}");
        Assert.Equal(5, response.json[0]["id"].AsInt);

        VKError error = null;
        sdk.Request("groups.join", null, (r, e) => error = e);
        sent = Sent("UnityCall_CallAPI");
        Reply("Native_OnApiError", "{\"request_id\":\"" + sent["request_id"].Value + "\",\"error\":{\"error_code\":15,\"error_msg\":\"Access denied\"}}");
        Assert.Equal(15, error.errorCode);
        Assert.Equal("Access denied", error.errorMessage);

        VKShareDialogResult shared = null;
        sdk.OpenShareDialog(new Dictionary<string, string> { { "text", "join us" } }, r => shared = r);
        sent = Sent("UnityCall_OpenShareDialog");
        Assert.Equal("join us", sent["text"].Value);
        Reply("Native_OnShareDialogResult", "{\"request_id\":" + sent["request_id"].Value + ",\"postID\":\"77\",\"status\":\"success\"}");
        Assert.Equal("77", shared.postID);

        Reply("Native_OnTokenHasExpired", "{\"access_token\":\"t2\",\"user_id\":\"5\"}");
        // An expired-token reply logs the user out.
        Assert.False(sdk.isLoggedIn);
        sdk.ForceLogout();
        // ForceLogout passes no arguments to Java.
        Assert.Empty(AndroidJavaClass.calls.FindLast(c => c.method == "UnityCall_ForceLogout").args);
        // The events fire in this order, once each.
        Assert.Equal(new[] { "init True ", "auth True t1", "new t2", "expired t2" }, events);
        // No warnings or errors were logged along the way.
        Assert.DoesNotContain(Debug.logs, l => l.type != LogType.Log);
    }

    [Fact]
    public void FailedLoginLeavesTheGameLoggedOut()
    {
        bool? ok = null;
        VKSdk.instance.OnAuthComplete += (s, t) => ok = s;
        Reply("Native_OnAuthComplete", "{\"success\":true,\"access_token\":\"t1\",\"user_id\":\"5\"}");
        // A failed auth after a successful one reports false and leaves the game logged out.
        Reply("Native_OnAuthComplete", "{\"success\":false}");
        Assert.False(ok);
        Assert.False(VKSdk.instance.isLoggedIn);
    }

    [Fact]
    public void InstaledFromCatalogGivesTheJavaAnswerOrFalse()
    {
        AndroidJavaClass.SetAnswer(Java, "IsInstaledFromCatalog", true);
        Assert.True(VKSdk.instance.instaledFromCatalog);
        AndroidJavaClass.SetAnswer(Java, "IsInstaledFromCatalog", new Exception("no Java"));
        // When the Java call throws, the property gives false instead of passing the exception on.
        Assert.False(VKSdk.instance.instaledFromCatalog);
    }
}
