/*
 * Uploads image bytes for a wall post in three steps driven by mState. First it asks
 * photos.getWallUploadServer for an upload URL, then a coroutine POSTs the bytes there as form
 * field "photo", and finally photos.saveWallPhoto is called with the returned server, hash and
 * photo values. Each step checks that the state is the one it expects, and if not it logs and
 * returns, so a stray callback cannot advance the sequence. Any failure and the final success pass
 * through ToCompleteState, which raises the static OnComplete with this instance. Listeners then
 * read isCompletedSuccessful, error and attachmentStr.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace UnityVKPluginNS
{
	/// <summary>
	/// создание и сохранение картинки на сервери для последующей отправки на стену сообщества
	/// https://vk.com/dev/upload_files?f=3.%20%D0%A4%D0%BE%D1%82%D0%BE%D0%B3%D1%80%D0%B0%D1%84%D0%B8%D0%B8%20%D0%BD%D0%B0%20%D1%81%D1%82%D0%B5%D0%BD%D1%83%20%D1%81%D0%BE%D0%BE%D0%B1%D1%89%D0%B5%D1%81%D1%82%D0%B2%D0%B0
	/// </summary>
	public class VKWallPhotoSaver
	{
		private EState mState;
		private byte[] mPictureData;
		/// <summary>
		/// Set only when an API call returns a VKError; upload and parse failures leave it null.
		/// </summary>
		private VKError mError;
		private string mUploadUrl;
		private string mSaveKeyPhoto;
		private string mSaveKeyServer;
		private string mSaveKeyHash;
		private string mPhotoID;
		private string mOwnerID;

		private const string KEY_UPLOAD_URL = "upload_url";
		private const string KEY_PHOTO = "photo";
		private const string KEY_SERVER = "server";
		private const string KEY_HASH = "hash";
		private const string KEY_ID = "id";
		private const string KEY_OWNER_ID = "owner_id";
		private const string ATTACHMENTS_STR = "photo{0}_{1}";

		private enum EState
		{
			Idle,
			GetWallUploadServer,
			UploadPhoto,
			SavePhoto,
			Completed,
			CompletedWithError
		}

		public VKWallPhotoSaver( byte[] picture )
		{
			mPictureData = picture;
		}

		/// <summary>
		/// This event is static, so each saver raises the same event and a listener must check
		/// which instance it receives.
		/// </summary>
		public static event Action<VKWallPhotoSaver> OnComplete;

		public bool isCompletedSuccessful
		{
			get
			{
				return ( mState == EState.Completed );
			}
		}

		public VKError error
		{
			get
			{
				return mError;
			}
		}

		public string attachmentStr
		{
			get
			{
				// With owner -123 and photo 456 this gives "photo-123_456". It is only meaningful
				// after the Completed state.
				return string.Format( ATTACHMENTS_STR, mOwnerID, mPhotoID );
			}
		}

		public void StartLoading()
		{
			// A second call, or a call made after completion, is refused because the state is no
			// longer Idle.
			if ( mState != EState.Idle )
			{
				Debug.LogError( "[VKWallPhotoSaver] StartLoading() can be called only once!" );
				return;
			}
			mState = EState.GetWallUploadServer;
			VKSdk.instance.Request( "photos.getWallUploadServer",
				null,
				OnGetWallUploadServer );
		}

		private void OnGetWallUploadServer( VKResponse response, VKError error )
		{
			DebugLog( "OnGetWallUploadServer()" );
			if ( mState != EState.GetWallUploadServer )
			{
				Debug.LogError( "[VKWallPhotoSaver] unexcpected OnGetWallUploadServer() callback" );
				return;
			}
			try
			{
				CheckApiCallbackOrThrowException( response, error );
				// An empty upload URL counts as failure, just like an API error.
				mUploadUrl = response.json[ KEY_UPLOAD_URL ].Value;
				if ( string.IsNullOrEmpty( mUploadUrl ) )
				{
					throw new Exception( "[VKWallPhotoSaver] OnGetWallUploadServer() null upload url" );
				}
				UploadPhoto();
			}
			catch ( Exception e )
			{
				Debug.LogException( e );
				ToCompleteState( true );
			}
		}

		private void UploadPhoto()
		{
			DebugLog( "UploadPhoto()" );
			if ( mState != EState.GetWallUploadServer )
			{
				Debug.LogError( "[VKWallPhotoSaver] unexcpected UploadPhoto() call" );
				return;
			}
			mState = EState.UploadPhoto;
			DebugLog( "UploadPhoto2()" );
			// The upload is a coroutine, so it runs on the SDK's persistent behaviour.
			VKSdk.instance.monoBehaviour.StartCoroutine( StartUploading() );
		}

		private IEnumerator StartUploading()
		{
			DebugLog( "StartUploading()" );

			WWWForm form = new WWWForm();
			form.AddBinaryData( KEY_PHOTO, mPictureData );

			WWW www = new WWW( mUploadUrl, form );
			yield return www;

			DebugLog( "StartUploading2()" );

			if ( string.IsNullOrEmpty( www.error ) )
			{
				try
				{
					JSONNode jsonResponse = JSON.Parse( www.text );
					// All three values must be non-empty, or the save step is never reached.
					mSaveKeyServer = GetStrValueOrThrowException( jsonResponse, KEY_SERVER );
					mSaveKeyHash = GetStrValueOrThrowException( jsonResponse, KEY_HASH );
					mSaveKeyPhoto = GetStrValueOrThrowException( jsonResponse, KEY_PHOTO );
					SavePhotoPost();
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
					ToCompleteState( true );
				}
			}
			else
			{
				Debug.LogError( "[VKWallPhotoSaver] StartUploading() www error: " + www.error );
				ToCompleteState( true );
			}
		}

		private void SavePhotoPost()
		{
			DebugLog( "SavePhotoPost()" );
			if ( mState != EState.UploadPhoto )
			{
				Debug.LogError( "[VKWallPhotoSaver] unexcpected SavePhotoPost() call" );
				return;
			}
			mState = EState.SavePhoto;

			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			requestParams.Add( KEY_PHOTO, mSaveKeyPhoto );
			requestParams.Add( KEY_SERVER, mSaveKeyServer );
			requestParams.Add( KEY_HASH, mSaveKeyHash );

			VKSdk.instance.Request( "photos.saveWallPhoto",
				requestParams,
				OnSavePhotoComplete );
		}

		private void OnSavePhotoComplete( VKResponse response, VKError error )
		{
			DebugLog( "OnSavePhotoComplete()" );
			if ( mState != EState.SavePhoto )
			{
				Debug.LogError( "[VKWallPhotoSaver] unexcpected OnSavePhotoComplete() callback" );
				return;
			}
			try
			{
				CheckApiCallbackOrThrowException( response, error );
				// The save response is read as an array, and the id and owner_id come from its
				// first element.
				JSONNode node = response.json[ 0 ];
				mPhotoID = GetStrValueOrThrowException( node, KEY_ID );
				mOwnerID = GetStrValueOrThrowException( node, KEY_OWNER_ID );
			}
			catch ( Exception e )
			{
				Debug.LogException( e );
				ToCompleteState( true );
				return;
			}
			ToCompleteState( false );
		}

		private void ToCompleteState( bool error )
		{
			// The state is set before raising the event, so listeners see the final result.
			mState = ( error ) ? EState.CompletedWithError : EState.Completed;
			if ( OnComplete != null )
				OnComplete( this );
		}

		private void CheckApiCallbackOrThrowException( VKResponse response, VKError error )
		{
			if ( error != null )
			{
				mError = error;
				throw new Exception( "[VKWallPhotoSaver] api error: " + error.ToString() );
			}
			if ( response == null )
			{
				throw new Exception( "[VKWallPhotoSaver] null response" );
			}
			if ( response.json == null )
			{
				throw new Exception( "[VKWallPhotoSaver] null json" );
			}
		}

		private static string GetStrValueOrThrowException( JSONNode json, string key )
		{
			string result = json[ key ].Value;
			// An empty value is treated the same as a missing key.
			if ( string.IsNullOrEmpty( result ) )
			{
				throw new Exception( "[VKWallPhotoSaver] key not found in json: " + key );
			}
			return result;
		}

		private static void DebugLog( string message )
		{
			Debug.Log( string.Format( "[VKwallPhotoSaver] {0}", message ) );
		}
	}
}
