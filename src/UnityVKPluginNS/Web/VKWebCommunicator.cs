/*
 * Carries SDK calls to the hosting web page by calling named JavaScript functions with a JSON
 * string, and gets the page's replies through the Native_ methods. Login and logout are refused on
 * this bridge. Settings requests and item orders register a callback with the SDK instance, send
 * its id inside the JSON and expect it back under request_id, and that id is used to release and
 * run the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace UnityVKPluginNS.Web
{
	public class VKWebCommunicator : VKCommunicator, IVKWebApi
	{
        private const string JS_METHOD_NAME_INIT = "VKUnity.init";
        private const string JS_METHOD_NAME_CALL_API = "VKUnity.api";
        private const string JS_METHOD_NAME_OPEN_SHARE_DIALOG = "VKUnity.openShareDialog";
        private const string JS_METHOD_NAME_ORDER_ITEM = "VKUnity.orderItem";
        private const string JS_METHOD_NAME_REQUEST_SETTINGS = "VKUnity.requestSettings";
        private const string JS_METHOD_NAME_SHOW_INVITE_BOX = "VKUnity.showInviteBox";

        /// <summary>
        /// Set in InternalAwake to the SDK instance; settings and order requests depend on Awake
        /// having run first.
        /// </summary>
        private ICallbackProvider mCallbackProvider;

        public event Action<VKSettings> OnSettingsChanged;

		protected override void InternalAwake ()
		{
			base.InternalAwake ();
			Debug.Log("[VKWebCommunicator] Awake gameObject.name=" + gameObject.name);
            // Runs after the base setup, making the SDK the store for pending callbacks.
            mCallbackProvider = VKSdk.instance;
		}

		protected override void CallNativeInit (string jsonStr)
		{
			Application.ExternalCall(JS_METHOD_NAME_INIT);
		}

		protected override void CallNativeAuthorize (string jsonStr)
		{
			// Always throws: this bridge offers no way to switch the user.
			throw new InvalidOperationException("Cannot change user on WebGL");
		}

		protected override void CallNativeCallAPI (string jsonStr)
		{
			Application.ExternalCall(JS_METHOD_NAME_CALL_API, jsonStr);
		}

		protected override void CallNativeForceLogout ()
		{
			throw new InvalidOperationException("Cannot logout on WebGL");
		}

		protected override void CallNativeOpenShareDialog (string jsonStr)
		{
			Application.ExternalCall(JS_METHOD_NAME_OPEN_SHARE_DIALOG, jsonStr);
		}

        void IVKWebApi.ShowInviteBox()
        {
            Application.ExternalCall(JS_METHOD_NAME_SHOW_INVITE_BOX);
        }

        void IVKWebApi.RequestSettings(VKSettings flags, Action<VKSettings> onComplete)
        {            
            // The id ties the page's later reply to this callback; the settings flags travel as
            // their integer value.
            int callbackId = mCallbackProvider.AquireCallback(onComplete);
            var obj = new Dictionary<string, string> { {"settings", ((int)flags).ToString()} };
            JSONClass jsonRequest = VKJson.CreateJson(obj, callbackId);
            
            Application.ExternalCall(JS_METHOD_NAME_REQUEST_SETTINGS, jsonRequest.ToString());
        }

        void IVKWebApi.OrderItem(string item, Action<VKOrderResult> callback)
        {
            // A null callback is rejected before any id is taken.
            if (callback == null)
                throw new System.ArgumentException("'callback' argument cannot be null");

            int callbackId = mCallbackProvider.AquireCallback(callback);
            var obj = new Dictionary<string, string> { { "item", item } };
            JSONClass jsonRequest = VKJson.CreateJson(obj, callbackId);

            Application.ExternalCall(JS_METHOD_NAME_ORDER_ITEM, jsonRequest.ToString());
        }

        /// <summary>
        /// Settings reply: runs the requester's callback if one is still registered under
        /// request_id, then raises OnSettingsChanged, so both get the same parsed value.
        /// </summary>
        private void Native_OnSettingsChanged(string jsonStr)
        {
            JSONNode resultObj = JSON.Parse(jsonStr);

            VKSettings settings = (VKSettings)resultObj["settings"].AsInt;
            Action<VKSettings> callback = mCallbackProvider.ReleaseCallback<Action<VKSettings>>(resultObj["request_id"].AsInt);
            
            // A null from ReleaseCallback skips the direct callback, but the event below still
            // fires.
            if (callback != null)
                callback(settings);

            if (OnSettingsChanged != null)
                OnSettingsChanged(settings);
        }

        private void Native_OnOrderItemResult(string jsonStr)
        {
            JSONNode resultObj = JSON.Parse(jsonStr);

            // The result is parsed before the callback is released, and the callback runs only if
            // one was found.
            VKOrderResult result = VKOrderResult.Parse(resultObj);
            Action<VKOrderResult> callback = mCallbackProvider.ReleaseCallback<Action<VKOrderResult>>(resultObj["request_id"].AsInt);

            if (callback != null)
                callback(result);
        }
    }
}
