/*
 * Runs VKSdk as a WebGLPlayer, where its game object carries a VKWebCommunicator. Each outgoing
 * call is recorded in Application.externalCalls as a function name with a JSON string as its first
 * argument. Replies are fed back through SendMessage. Sent parses the latest call to a given
 * function, and the reply echoes its request_id, so the answer reaches the callback that is
 * waiting for it.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityVKPluginNS;
using UnityVKPluginNS.Web;
using Xunit;

// VKSdk in a web page picks VKWebCommunicator; calls go out by ExternalCall, replies come by SendMessage.
public class WebTests
{
    public WebTests()
    {
        // The platform is set before anything touches VKSdk.instance, so the new instance picks
        // the web communicator.
        VkSdkReset.Scene(RuntimePlatform.WebGLPlayer);
    }

    static JSONNode Sent(string function)
    {
        var call = Application.externalCalls.FindLast(c => c.function == function);
        return JSON.Parse((string)call.args[0]);
    }

    static void Reply(string method, string json)
    {
        VKSdk.instance.monoBehaviour.gameObject.SendMessage(method, json);
    }

    static IVKWebApi Web()
    {
        return VKSdk.instance.monoBehaviour.GetComponent<VKWebCommunicator>();
    }

    [Fact]
    public void PageGetsTheCallsAndAnswersThem()
    {
        var sdk = VKSdk.instance;
        sdk.Init("42", new[] { "friends" });
        // Init sends VKUnity.init as the very first external call, and the access token only
        // exists after the page answers it.
        Assert.Equal("VKUnity.init", Application.externalCalls[0].function);
        Reply("Native_OnInitComplete", "{\"success\":\"true\",\"access_token\":\"t\",\"user_id\":\"5\"}");
        Assert.Equal("5", sdk.accessToken.userId);

        VKResponse response = null;
        sdk.Request("friends.get", null, (r, e) => response = r);
        var sent = Sent("VKUnity.api");
        Assert.Equal("friends.get", sent["method"].Value);
        // Without the echoed request_id the reply could not be matched to the friends.get
        // callback.
        Reply("Native_OnApiResponse", "{\"request_id\":" + sent["request_id"].Value + ",\"response\":{\"count\":0}}");
        Assert.Equal("0", response.json["count"].Value);

        VKShareDialogResult shared = null;
        sdk.OpenShareDialog(new Dictionary<string, string> { { "photo", "photo5_1" } }, r => shared = r);
        sent = Sent("VKUnity.openShareDialog");
        Assert.Equal("photo5_1", sent["photo"].Value);
        Reply("Native_OnShareDialogResult", "{\"request_id\":" + sent["request_id"].Value + ",\"status\":\"cancelled\"}");
        Assert.Equal("cancelled", shared.status);

        VKSettings? got = null, changed = null;
        ((VKWebCommunicator)Web()).OnSettingsChanged += s => changed = s;
        Web().RequestSettings(VKSettings.Friends | VKSettings.Wall, s => got = s);
        sent = Sent("VKUnity.requestSettings");
        // Friends | Wall reaches the page as the single number 8194.
        Assert.Equal(8194, sent["settings"].AsInt);
        Reply("Native_OnSettingsChanged", "{\"settings\":8194,\"request_id\":" + sent["request_id"].Value + "}");
        Assert.Equal(VKSettings.Friends | VKSettings.Wall, got);
        // One settings reply fires both the request callback and the OnSettingsChanged event, with
        // the same value.
        Assert.Equal(got, changed);

        VKOrderResult order = null;
        Web().OrderItem("sword", r => order = r);
        sent = Sent("VKUnity.orderItem");
        Assert.Equal("sword", sent["item"].Value);
        Reply("Native_OnOrderItemResult", "{\"status\":\"success\",\"order_id\":9,\"request_id\":" + sent["request_id"].Value + "}");
        // The numeric order_id 9 is read back as the string "9".
        Assert.Equal("9", order.orderID);

        Web().ShowInviteBox();
        // ShowInviteBox takes no callback, so the test only checks that it is the last call sent.
        Assert.Equal("VKUnity.showInviteBox", Application.externalCalls[^1].function);
        // Nothing in the whole flow may log a warning, an error or an exception.
        Assert.DoesNotContain(Debug.logs, l => l.type != LogType.Log);
    }

    [Fact]
    public void PageRefusesLoginLogoutAndOrdersWithoutCallback()
    {
        var sdk = VKSdk.instance;
        // On the web, login and logout throw InvalidOperationException, and OrderItem with a null
        // callback throws ArgumentException.
        Assert.Throws<InvalidOperationException>(() => sdk.Authorize(new[] { "friends" }));
        Assert.Throws<InvalidOperationException>(() => sdk.ForceLogout());
        Assert.Throws<ArgumentException>(() => Web().OrderItem("sword", null));
        // None of the refused calls reach the page, and no Init was sent in this test.
        Assert.Empty(Application.externalCalls);

        VKSettings? changed = null;
        ((VKWebCommunicator)Web()).OnSettingsChanged += s => changed = s;
        // A settings reply without a request_id still raises the event, and 4 reads as Photos.
        Reply("Native_OnSettingsChanged", "{\"settings\":4}");
        Assert.Equal(VKSettings.Photos, changed);
    }
}
