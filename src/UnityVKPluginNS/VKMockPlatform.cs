/*
 * Stands in for IVKPlatform on runtimes other than Android and WebGL. Login goes through the
 * VKMockInterface panel, where the user supplies a token, and API calls go through VKMockRequests
 * over HTTP, with their results forwarded by request id. Init stores the app id and reports
 * success at once with the current token. Authorize fills the OAuth URL and shows the panel, and
 * when the panel finishes, OnLoginComplete builds the token and raises OnAuthComplete. The share
 * dialog always answers "cancelled".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace UnityVKPluginNS
{
	public class VKMockPlatform : IVKPlatform
	{
		private const string AUTH_URL = "https://oauth.vk.com/authorize?client_id=[APP_ID]&display=page&redirect_uri=https://oauth.vk.com/blank.html&scope=[SCOPE]&response_type=token&v=5.40";

		private string mAppID;
		private VKMockInterface mInterface;
		private VKMockRequests mRequests;
		private VKAccessToken mCurrentToken;

		public VKMockPlatform()
		{
			// This runs inside the VKSdk constructor, which sets sInstance and the behaviour
			// before creating the platform, so instance here returns the object being built rather
			// than creating another.
			mInterface = VKSdk.instance.monoBehaviour.gameObject.AddComponent<VKMockInterface>();
			mInterface.OnLoginClick += OnLoginComplete;

			mRequests = new VKMockRequests();
			mRequests.OnApiError += HandleApiError;
			mRequests.OnApiResponse += HandleApiResponse;

			GC.KeepAlive( OnTokenHasExpired );
			GC.KeepAlive( OnReceivedNewToken );
		}

		private bool internalInitComplete
		{
			get
			{
				return mInterface != null;
			}
		}

		#region IVKPlatform

		public event Action<VKAccessToken> OnTokenHasExpired;

		public event Action<VKAccessToken> OnReceivedNewToken;

		public event Action<int, VKResponse> OnApiResponse;

		public event Action<int, VKError> OnApiError;

		public event Action<int, VKShareDialogResult> OnShareDialogResult;

		public event Action<bool, VKAccessToken> OnInitComplete;

		public event Action<bool, VKAccessToken> OnAuthComplete;

		public void OpenShareDialog( IDictionary<string, string> parameters, int requestID )
		{
			if ( OnShareDialogResult != null )
			{
				VKShareDialogResult result = new VKShareDialogResult( string.Empty, "cancelled", null );
				OnShareDialogResult( requestID, result );
			}
		}

		public void Init( string appID, string[] permissions )
		{
			mAppID = appID;
			// Reports success immediately; the token is null unless a login already finished.
			FinishInitCommand();
		}

		public void ForceLogout()
		{
			mCurrentToken = null;
		}

		public void Authorize( string[] permissions )
		{
			StringBuilder sb = new StringBuilder( AUTH_URL );
			sb.Replace( "[APP_ID]", mAppID );
			// Permissions {"wall","photos"} become scope=wall,photos in the URL.
			sb.Replace( "[SCOPE]", string.Join( ",", permissions ) );
			mInterface.ShowLogin( sb.ToString() );
		}

		public void Request( string method, IDictionary<string, string> parameters, int requestID )
		{
			// Until a login yields a valid token, every request fails locally with error code 0
			// and no HTTP call is made.
			if ( mCurrentToken == null || mCurrentToken.isInvalid )
			{
				if ( OnApiError != null )
				{
					OnApiError( requestID, new VKError( 0, null, null, "[VKMockPlatform] user not authorized!" ) );
				}
				return;
			}
			mRequests.Request( mCurrentToken.accessToken, method, parameters, requestID );
		}

		#endregion IVKPlatform

		private void FinishInitCommand()
		{
			if ( OnInitComplete != null )
				OnInitComplete( true, mCurrentToken );
		}

		private void OnLoginComplete()
		{
			mCurrentToken = new VKAccessToken( mInterface.token, mInterface.userID, null );
			// A token that VKAccessToken judges invalid is dropped, so OnAuthComplete reports
			// false with null.
			if ( mCurrentToken.isInvalid )
				mCurrentToken = null;

			if ( OnAuthComplete != null )
				OnAuthComplete( ( mCurrentToken != null ), mCurrentToken );
		}

		private void HandleApiResponse( int requestID, VKResponse response )
		{
			if ( OnApiResponse != null )
			{
				OnApiResponse( requestID, response );
			}
		}

		private void HandleApiError( int requestID, VKError error )
		{
			if ( OnApiError != null )
			{
				OnApiError( requestID, error );
			}
		}

	    public virtual bool InstaledFromCatalog
	    {
            get { return false; }
	    }
	}
}
