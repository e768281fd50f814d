/*
 * The bridge to a native side (the Android plug-in, the hosting web page). Each IVKPlatform call
 * goes out as one JSON string through the matching CallNative…; the native side answers through the
 * engine's SendMessage to this object's private Native_On… methods, one for each event, also with
 * one JSON string. Both directions use one form: a JSON object with VK's own key names and
 * "request_id" tying an answer to its call; an answer is the call's object with the answer's keys
 * added (the native side may drop the call's other keys, but keeps request_id). Scalar values go out
 * as JSON strings (request_id "7"); the permissions go as an array of strings and a request's
 * parameters as a nested "params" object of strings, as below. An answer may give request_id as a
 * number or a string, and success as true or "true" (anything else is false).
 *   Init                        -> {"app_id": "123", "permissions": ["friends", "wall"]}
 *   Authorize                   -> {"permissions": ["friends", "wall"]}
 *   ForceLogout                 -> (no payload)
 *   Request                     -> {"method": "users.get", "params": {"fields": "photo_200"}, "request_id": "7"}
 *                                  ("params" left out when there are none)
 *   OpenShareDialog             -> {"text": "join us", "photo": "photo1_2", ..., "request_id": "8"}
 *   Native_OnInitComplete,
 *   Native_OnAuthComplete       <- {"success": true, "access_token": "...", "user_id": "...", "email": "..."}
 *                                  (no token keys where no user is logged in)
 *   Native_OnReceivedNewToken,
 *   Native_OnTokenHasExpired    <- {"access_token": "...", "user_id": "...", "email": "..."}
 *   Native_OnApiResponse        <- {"method": "users.get", ..., "request_id": 7, "response": <VK's response>}
 *   Native_OnApiError           <- {"method": "users.get", ..., "request_id": 7, "error": {"error_code": 5, "error_msg": "..."}}
 *   Native_OnShareDialogResult  <- {..., "request_id": 8, "postID": "...", "status": "...", "error": {<as above>}}
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace UnityVKPluginNS
{
	public abstract class VKCommunicator : MonoBehaviour, IVKPlatform
	{
		private const string KEY_APP_ID = "app_id";
		private const string KEY_PERMISSIONS = "permissions";
		private const string KEY_METHOD = "method";
		private const string KEY_PARAMS = "params";
		private const string KEY_SUCCESS = "success";
		private const string KEY_RESPONSE = "response";
		private const string KEY_ERROR = "error";

		private void Awake()
		{
			InternalAwake();
		}

		protected virtual void InternalAwake()
		{
		}

		protected abstract void CallNativeInit( string jsonStr );

		protected abstract void CallNativeAuthorize( string jsonStr );

		protected abstract void CallNativeCallAPI( string jsonStr );

		protected abstract void CallNativeForceLogout();

		protected abstract void CallNativeOpenShareDialog( string jsonStr );

		#region IVKPlatform

		public event Action<VKAccessToken> OnTokenHasExpired;

		public event Action<VKAccessToken> OnReceivedNewToken;

		public event Action<int, VKResponse> OnApiResponse;

		public event Action<int, VKError> OnApiError;

		public event Action<int, VKShareDialogResult> OnShareDialogResult;

		public event Action<bool, VKAccessToken> OnInitComplete;

		public event Action<bool, VKAccessToken> OnAuthComplete;

		public void Init( string appID, string[] permissions )
		{
			JSONClass json = new JSONClass();
			json[ KEY_APP_ID ] = appID;
			json[ KEY_PERMISSIONS ] = ToJsonArray( permissions );
			CallNativeInit( json.ToString() );
		}

		public void Authorize( string[] permissions )
		{
			JSONClass json = new JSONClass();
			json[ KEY_PERMISSIONS ] = ToJsonArray( permissions );
			CallNativeAuthorize( json.ToString() );
		}

		public void ForceLogout()
		{
			CallNativeForceLogout();
		}

		public void Request( string method, IDictionary<string, string> parameters, int requestID )
		{
			JSONClass json = new JSONClass();
			json[ KEY_METHOD ] = method;
			if ( parameters != null )
			{
				JSONClass paramJSON = new JSONClass();
				foreach ( KeyValuePair<string, string> e in parameters )
				{
					paramJSON[ e.Key ] = e.Value;
				}
				json[ KEY_PARAMS ] = paramJSON;
			}
			json[ VKJson.KEY_REQUEST_ID ] = requestID.ToString();
			CallNativeCallAPI( json.ToString() );
		}

		public void OpenShareDialog( IDictionary<string, string> parameters, int requestID )
		{
			CallNativeOpenShareDialog( VKJson.CreateJson( parameters, requestID ).ToString() );
		}

		public virtual bool InstaledFromCatalog
		{
			get
			{
				return false;
			}
		}

		#endregion IVKPlatform

		private static JSONArray ToJsonArray( string[] values )
		{
			JSONArray array = new JSONArray();
			foreach ( string value in values )
			{
				array.Add( value );
			}
			return array;
		}

		#region native answers

		private void Native_OnInitComplete( string jsonStr )
		{
			JSONNode json = JSON.Parse( jsonStr );
			if ( OnInitComplete != null )
				OnInitComplete( ( json[ KEY_SUCCESS ].Value == "true" ), VKAccessToken.Parse( json ) );
		}

		private void Native_OnAuthComplete( string jsonStr )
		{
			JSONNode json = JSON.Parse( jsonStr );
			if ( OnAuthComplete != null )
				OnAuthComplete( ( json[ KEY_SUCCESS ].Value == "true" ), VKAccessToken.Parse( json ) );
		}

		private void Native_OnReceivedNewToken( string jsonStr )
		{
			if ( OnReceivedNewToken != null )
				OnReceivedNewToken( VKAccessToken.Parse( JSON.Parse( jsonStr ) ) );
		}

		private void Native_OnTokenHasExpired( string jsonStr )
		{
			if ( OnTokenHasExpired != null )
				OnTokenHasExpired( VKAccessToken.Parse( JSON.Parse( jsonStr ) ) );
		}

		private void Native_OnApiResponse( string jsonStr )
		{
			JSONNode json = JSON.Parse( jsonStr );
			if ( OnApiResponse != null )
				OnApiResponse( json[ VKJson.KEY_REQUEST_ID ].AsInt, new VKResponse( json, json[ KEY_RESPONSE ] ) );
		}

		private void Native_OnApiError( string jsonStr )
		{
			JSONNode json = JSON.Parse( jsonStr );
			if ( OnApiError != null )
				OnApiError( json[ VKJson.KEY_REQUEST_ID ].AsInt, VKError.ParseError( json[ KEY_ERROR ].AsObject ) );
		}

		private void Native_OnShareDialogResult( string jsonStr )
		{
			JSONNode json = JSON.Parse( jsonStr );
			if ( OnShareDialogResult != null )
				OnShareDialogResult( json[ VKJson.KEY_REQUEST_ID ].AsInt, VKShareDialogResult.Parse( json ) );
		}

		#endregion native answers
	}
}
