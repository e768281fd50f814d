/*
 * Lazily creates a single SDK object that picks a backend for the runtime (an Android component, a
 * WebGL component, or the mock platform) and re-raises its events. Each Request or share dialog
 * gets a new id from AddCallback. The callback is stored under that id when it is non-null, and
 * requests are also recorded as JSON in mRequests for logging. The platform answers with the id,
 * and the handler removes both records and invokes the callback with either the response or the
 * error. mAccessToken tracks the current token, set on init, auth or new token and cleared on
 * expiry or logout.
 */
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityVKPluginNS.Android;
using UnityVKPluginNS.Web;
using SimpleJSON;

namespace UnityVKPluginNS
{
	public class VKSdk : ICallbackProvider
	{
		private static VKSdk sInstance;
		private readonly IVKPlatform mPlatform;
		private GameObject mGameObject;
		private VKMonoBehaviour mMonoBehaviour;
		private VKAccessToken mAccessToken;

		// callbacks
		private int mCallbackCounter;
		/// <summary>
		/// Keyed by request id; values are delegates of different types, and their type is checked
		/// when they are picked.
		/// </summary>
		private Dictionary<int, object> mCallbacks;
		/// <summary>
		/// Method and parameters of pending requests, read only to log a request that ends in an
		/// error.
		/// </summary>
		private Dictionary<int, JSONClass> mRequests = new Dictionary<int, JSONClass>();
		private bool mInitialized;

		private VKSdk()
		{
			// Assigned first so that platform code built below which reads VKSdk.instance gets
			// this object instead of building a second one.
			sInstance = this;
			mCallbacks = new Dictionary<int, object>();
			mGameObject = new GameObject( "VKMonoBehaviour" );
			// The object survives scene loads, so its coroutines and components persist.
			GameObject.DontDestroyOnLoad( mGameObject );
			mMonoBehaviour = mGameObject.AddComponent<VKMonoBehaviour>();
			if ( Application.platform == RuntimePlatform.Android )
				mPlatform = mGameObject.AddComponent<VKAndroidCommunicator>();
			else if ( Application.platform == RuntimePlatform.WebGLPlayer )
				mPlatform = mGameObject.AddComponent<VKWebCommunicator>();
			else
				mPlatform = new VKMockPlatform();

			mPlatform.OnApiError += HandleOnApiError;
			mPlatform.OnApiResponse += HandleOnApiResponse;
			mPlatform.OnReceivedNewToken += HandleOnReceivedNewToken;
			mPlatform.OnTokenHasExpired += HandleOnTokenHasExpired;
			mPlatform.OnShareDialogResult += HandleOnShareDialogResult;
			mPlatform.OnInitComplete += HandleOnInitComplete;
			mPlatform.OnAuthComplete += HandleOnAuthComplete;
		}

		public static VKSdk instance
		{
			get
			{
				if ( sInstance == null )
					new VKSdk();
				return sInstance;
			}
		}

		public event Action<VKAccessToken> OnTokenHasExpired;
		public event Action<VKAccessToken> OnReceivedNewToken;
		public event Action<bool, VKAccessToken> OnInitComplete;
		public event Action<bool, VKAccessToken> OnAuthComplete;

		public VKMonoBehaviour monoBehaviour
		{
			get
			{
				return mMonoBehaviour;
			}
		}

		public void Init( string appID, string[] permissions )
		{
			// mInitialized turns true only through a successful init callback; after a failed
			// init, Init can be called again.
			if ( initialized )
			{
				Debug.LogWarning( "[VKSdk] already initialized" );
				return;
			}
			mPlatform.Init( appID, permissions );
		}

		public bool initialized
		{
			get
			{
				return mInitialized;
			}
		}

		public void Authorize( string[] permissions )
		{
			mPlatform.Authorize( permissions );
		}

		public void ForceLogout()
		{
			mPlatform.ForceLogout();
			mAccessToken = null;
		}

		public bool isLoggedIn
		{
			get
			{
				return ( mAccessToken != null );
			}
		}

		public VKAccessToken accessToken
		{
			get
			{
				return mAccessToken;
			}
		}

		private void AddRequest( int requestId, string method, IDictionary<string, string> parameters )
		{
			JSONClass map = new JSONClass(), paramJSON;

			// Method "users.get" with {"user_ids":"1"} is stored as
			// {"method":"users.get","params":{"user_ids":"1"}}.
			map[ "method" ] = method;
			if ( parameters != null )
			{
				paramJSON = new JSONClass();
				foreach ( string key in parameters.Keys )
				{
					paramJSON[ key ] = parameters[ key ];
				}
				map[ "params" ] = paramJSON;
			}
			mRequests[ requestId ] = map;
		}

		private void RemoveRequest( int requestId, bool doLog = false )
		{
			JSONClass request;
			if ( mRequests.TryGetValue( requestId, out request ) )
			{
				mRequests.Remove( requestId );
				if ( doLog )
				{
					Debug.Log( string.Format( "[VKSdk] RemoveRequest({0})={1}", requestId, request.ToString() ) );
				}
			}
		}

		private void ClearRequests()
		{
			mRequests.Clear();
		}

		public void Request( string method, IDictionary<string, string> parameters = null, Action<VKResponse, VKError> callback = null )
		{
			int callbackInt;

			// An id is used even for a null callback; its answer then logs "request not found".
			callbackInt = AddCallback( callback );
			AddRequest( callbackInt, method, parameters );
			mPlatform.Request( method, parameters, callbackInt );
		}

		public void OpenShareDialog( IDictionary<string, string> parameters, Action<VKShareDialogResult> callback = null )
		{
			mPlatform.OpenShareDialog( parameters, AddCallback( callback ) );
		}

		public void ClearAllCallbacks()
		{
			mCallbacks.Clear();
			mRequests.Clear();
		}

		private void HandleOnInitComplete( bool success, VKAccessToken token )
		{
			mInitialized = success;
			SetNewToken( token );
			if ( OnInitComplete != null )
				OnInitComplete( success, token );
		}

		private void HandleOnAuthComplete( bool success, VKAccessToken token )
		{
			SetNewToken( token );
			if ( OnAuthComplete != null )
				OnAuthComplete( success, token );
		}

		private void HandleOnTokenHasExpired( VKAccessToken token )
		{
			SetNewToken( null );
			if ( OnTokenHasExpired != null )
				OnTokenHasExpired( token );
		}

		private void HandleOnReceivedNewToken( VKAccessToken token )
		{
			SetNewToken( token );
			if ( OnReceivedNewToken != null )
				OnReceivedNewToken( token );
		}

		private void HandleOnApiResponse( int requestID, VKResponse response )
		{
			Action<VKResponse, VKError> callback;

			callback = PickCallback<Action<VKResponse, VKError>>( requestID );
			if ( callback != null )
			{
				callback( response, null );
			}
		}

		private void HandleOnApiError( int requestID, VKError error )
		{
			Action<VKResponse, VKError> callback;

			// Removes and logs the request first, so the removal inside PickCallback finds
			// nothing.
			RemoveRequest( requestID, true );
			callback = PickCallback<Action<VKResponse, VKError>>( requestID );
			if ( callback != null )
			{
				callback( null, error );
			}
		}

		private void HandleOnShareDialogResult( int requestID, VKShareDialogResult result )
		{
			Action<VKShareDialogResult> callback;

			callback = PickCallback<Action<VKShareDialogResult>>( requestID );
			if ( callback != null )
			{
				callback( result );
			}
		}

		private void SetNewToken( VKAccessToken token )
		{
			mAccessToken = token;
		}

		private int AddCallback( object callback )
		{
			// Ids start at 1 and are never reused within the session.
			mCallbackCounter++;
			if ( callback != null )
				mCallbacks.Add( mCallbackCounter, callback );
			return mCallbackCounter;
		}

		private TCallback PickCallback<TCallback>( int requestID ) where TCallback : class
		{
			TCallback result = null;
			object storedCallback;

			RemoveRequest( requestID );
			if ( mCallbacks.TryGetValue( requestID, out storedCallback ) )
			{
				// A callback of the wrong type yields null, but it is still removed, so it cannot
				// be picked again later.
				result = storedCallback as TCallback;
				if ( result == null )
					Debug.LogWarning( "[VKSdk] wrong type of callback: " + requestID );
				mCallbacks.Remove( requestID );
			}
			else
				Debug.LogWarning( "[VKSdk] request not found: " + requestID );

			return result;
		}

        /// <summary>
        /// Проверка, что приложение установлено не из гугл маркета
        /// </summary>
        public bool instaledFromCatalog
        {
            get
            {
                return mPlatform.InstaledFromCatalog;
            }
        }

		/// <summary>
		/// Lets platform code register callbacks in the same id space as Request.
		/// </summary>
		int ICallbackProvider.AquireCallback( object callback )
		{
			return AddCallback( callback );
		}

		TCallback ICallbackProvider.ReleaseCallback<TCallback>( int requestID )
		{
			return PickCallback<TCallback>( requestID );
		}
	}

	public class VKShareDialogResult
	{
		public readonly string postID;
		public readonly string status;
		public readonly VKError error;

		public VKShareDialogResult( string postID, string status, VKError error )
		{
			this.postID = postID;
			this.status = status;
			this.error = error;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			ToString( sb );
			return sb.ToString();
		}

		public void ToString( StringBuilder sb )
		{
			sb.AppendLine( "[VKShareDialogResult]" );
			sb.Append( "postID = " );
			sb.AppendLine( postID );
			sb.Append( "status = " );
			sb.AppendLine( status );
			sb.AppendLine( "error" );
			if ( error != null )
			{
				error.ToString( sb );
			}
			else
			{
				// A missing error is written as the word "null".
				sb.AppendLine( "null" );
			}
		}

		public static VKShareDialogResult Parse( JSONNode json )
		{
			JSONNode temp;
			VKError error = null;
			string postID;
			string status;

			temp = VKJson.GetValueOrNull( json, "error" );
			if ( temp != null )
			{
				// A present "error" node is parsed into VKError, while postID and status are read
				// as they are.
				error = VKError.ParseError( temp.AsObject );
			}
			postID = (string)json[ "postID" ];
			status = (string)json[ "status" ];
			return new VKShareDialogResult( postID, status, error );
		}
	}
}
