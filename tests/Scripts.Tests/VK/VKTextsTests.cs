/*
 * Checks the text the game gets for native replies: the string VKUtils.GenerateResponseMessage
 * builds for an API callback and the string VKShareDialogResult.ToString gives. Each test resets
 * to an Android scene, registers one request and one share dialog, then feeds JSON replies through
 * SendMessage on the SDK's game object. The replies carry request_id 1 and 2, so the tests rely on
 * ids being handed out in call order from 1 after the reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityVKPluginNS;
using Xunit;

// The texts the game logs for replies (VKUtils.GenerateResponseMessage, VKShareDialogResult).
public class VKTextsTests
{
    [Fact]
    public void NativeRepliesReadAsTexts()
    {
        VkSdkReset.Scene(RuntimePlatform.Android);
        var sdk = VKSdk.instance;
        string text = null;
        VKShareDialogResult shared = null;
        // The callback turns the response or error into text behind the "[users]" tag.
        sdk.Request("users.get", null, (r, e) => text = VKUtils.GenerateResponseMessage("[users]", r, e));
        sdk.OpenShareDialog(new Dictionary<string, string>(), r => shared = r);
        sdk.monoBehaviour.gameObject.SendMessage("Native_OnApiResponse", "{\"method\":\"users.get\",\"request_id\":1,\"response\":[{\"id\":5}]}");
        sdk.monoBehaviour.gameObject.SendMessage("Native_OnShareDialogResult", "{\"request_id\":2,\"postID\":\"\",\"status\":\"fail\"," +
            "\"error\":{\"error_code\":14,\"error_msg\":\"Captcha needed\",\"captcha_sid\":\"s\",\"captcha_img\":\"i\"}}");

        // Traced: the tag line, a "[VKResponse]" header, "method = users.get", a "json" line and
        // then the raw response array, each ending in "\n".
        Assert.Equal("[users]\n[VKResponse]\nmethod = users.get\njson\n[{\"id\":5}]\n", text);
        // An empty postID is still written, as "postID = " with nothing after it, and the error is
        // printed as a nested "[VKError]" block.
        Assert.Equal("[VKShareDialogResult]\npostID = \nstatus = fail\nerror\n[VKError]\nerrorCode = 14\n" +
            "errorMessage = Captcha needed\ncaptchaSid = s\ncaptchaImg = i\n", shared.ToString());
    }

    [Fact]
    public void MissingPartsReadAsNullOrAreLeftOut()
    {
        VkSdkReset.Scene(RuntimePlatform.Android);
        var sdk = VKSdk.instance;
        string text = null;
        VKShareDialogResult shared = null;
        sdk.Request("users.get", null, (r, e) => text = VKUtils.GenerateResponseMessage("[users]", r, e));
        sdk.OpenShareDialog(new Dictionary<string, string>(), r => shared = r);
        // The error reply for request 1 reaches the same request callback, so the text holds only
        // a VKError block and no VKResponse part.
        sdk.monoBehaviour.gameObject.SendMessage("Native_OnApiError", "{\"request_id\":1,\"error\":{\"error_code\":5,\"error_msg\":\"no\"}}");
        sdk.monoBehaviour.gameObject.SendMessage("Native_OnShareDialogResult", "{\"request_id\":2,\"postID\":\"7\",\"status\":\"success\"}");

        Assert.Equal("[users]\n[VKError]\nerrorCode = 5\nerrorMessage = no\n", text);
        // A reply with no "error" object still prints the "error" line, followed by "null".
        Assert.Equal("[VKShareDialogResult]\npostID = 7\nstatus = success\nerror\nnull\n", shared.ToString());
    }
}
