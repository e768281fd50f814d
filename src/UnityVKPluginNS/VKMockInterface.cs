/*
 * Draws a full-screen immediate-mode GUI login panel where the user pastes a token by hand in
 * place of a real login flow. ShowLogin makes the single LoginState the current view and gives it
 * the URL, and OnGUI draws that view every frame while it is set. When the user presses login or
 * cancel, the state raises OnComplete, which clears the current view and raises OnLoginClick.
 * After that, token and userID expose what the state holds, which is empty after cancel. Entered
 * values are cached in PlayerPrefs so a later session can restore them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace UnityVKPluginNS
{
	public class VKMockInterface : MonoBehaviour
	{
		private LoginState mLoginState;
		/// <summary>
		/// Null means nothing is drawn; ShowLogin sets it and a finished login or cancel clears it.
		/// </summary>
		private ViewState mCurState;

		public event Action OnLoginClick;

		public string token
		{
			get
			{
				return mLoginState.token;
			}
		}

		public string userID
		{
			get
			{
				return mLoginState.userID;
			}
		}

		private void Awake()
		{
			mLoginState = new LoginState();
			mLoginState.OnComplete += OnLoginFinishClick;
		}

		private void OnGUI()
		{
			if ( mCurState != null )
			{
				GUILayout.BeginArea( new Rect( 0, 0, Screen.width, Screen.height ) );
				mCurState.OnGUI();
				GUILayout.EndArea();
			}
		}

		public void ShowLogin( string loginURL )
		{
			mCurState = mLoginState;
			mLoginState.SetLoginURL( loginURL );
		}

		private void OnLoginFinishClick()
		{
			mCurState = null;
			if ( OnLoginClick != null )
				OnLoginClick();
		}

		#region classes

		private abstract class ViewState
		{
			public abstract void OnGUI();

			protected GUILayoutOption minHeightOption
			{
				get
				{
					// One tenth of the screen height, using integer division: a height of 1080
					// gives 108 px per button.
					return GUILayout.MinHeight( Screen.height / 10 );
				}
			}

			public event Action OnComplete;

			protected void CallComplete()
			{
				if ( OnComplete != null )
					OnComplete();
			}
		}

		private class LoginState : ViewState
		{
			private const string KEY_TOKEN = "vk.mock.token";
			private const string KEY_USER_ID = "vk.mock.user.id";
			private const string KEY_SAVED_TIME = "vk.mock.time";

			/// <summary>
			/// https://oauth.vk.com/blank.html#access_token=:ACCESS_TOKEN&user_id=:USER_ID&email=:EMAIL
			/// </summary>
			private string mLoginURL;
			private string mToken;
			private string mUserID;

			public LoginState()
			{
				// The fields start empty rather than null because OnGUI calls Contains on them
				// every frame.
				mToken = string.Empty;
				mUserID = string.Empty;
			}

			public void SetLoginURL( string value )
			{
				mLoginURL = value;
			}

			public string token
			{
				get
				{
					return mToken;
				}
			}

			public string userID
			{
				get
				{
					return mUserID;
				}
			}

			public override void OnGUI()
			{
				GUILayout.BeginVertical( GUI.skin.box );

				if ( GUILayout.Button( "get token", minHeightOption ) )
				{
					Application.OpenURL( mLoginURL );
				}

				if ( GUILayout.Button( "try restore token", minHeightOption ) )
				{
					long savedTicks;
					// If the time key is missing or not a number, TryParse leaves savedTicks at 0,
					// so the span covers all current ticks and nothing is restored.
					long.TryParse( PlayerPrefs.GetString( KEY_SAVED_TIME ), out savedTicks );
					TimeSpan timeSpan = new TimeSpan( DateTime.Now.Ticks - savedTicks );
					// Saved values are only restored if they were saved less than 23 hours ago.
					if ( timeSpan.TotalHours < 23 )
					{
						mToken = PlayerPrefs.GetString( KEY_TOKEN );
						mUserID = PlayerPrefs.GetString( KEY_USER_ID );
					}
				}

				GUILayout.Label( "token or full answer string (token and userID will be parsed automaticaly):" );
				// The field returns the edited text each frame, and the parse below may replace it
				// with only the token part.
				mToken = GUILayout.TextField( mToken, minHeightOption );
				GUILayout.Label( "user ID:" );
				// parse token and user id from full answer
				if ( mToken.Contains( "access_token=" ) && mToken.Contains( "user_id=" ) )
				{
					// parse access_token
					string at = mToken.Remove( 0, mToken.IndexOf( "access_token=" ) );
					// Cuts at the first '&' after access_token=. For example,
					// "…#access_token=abc&user_id=42&email=x" gives "abc" here and "42" for the
					// user id below.
					at = at.Remove( at.IndexOf( "&" ), at.Length - at.IndexOf( "&" ) );
					at = at.Replace( "access_token=", string.Empty );
					// parse user id
					string uid = mToken.Remove( 0, mToken.IndexOf( "user_id=" ) );
					// Only an "&email=" suffix is stripped from the user id; any other trailing
					// field stays attached.
					if ( uid.Contains( "&email=" ) )
						uid = uid.Remove( uid.IndexOf( "&email=" ) );
					uid = uid.Replace( "user_id=", string.Empty );

					mToken = at;
					mUserID = uid;
				}
				// The same full-answer parse is repeated for the user ID field, so the answer can
				// be pasted into either field.
				mUserID = GUILayout.TextField( mUserID, minHeightOption );
				// parse token and user id from full answer
				if ( mUserID.Contains( "access_token=" ) && mUserID.Contains( "user_id=" ) )
				{
					// parse access_token
					string at = mUserID.Remove( 0, mUserID.IndexOf( "access_token=" ) );
					at = at.Remove( at.IndexOf( "&" ), at.Length - at.IndexOf( "&" ) );
					at = at.Replace( "access_token=", string.Empty );
					// parse user id
					string uid = mUserID.Remove( 0, mUserID.IndexOf( "user_id=" ) );
					if ( uid.Contains( "&email=" ) )
						uid = uid.Remove( uid.IndexOf( "&email=" ) );
					uid = uid.Replace( "user_id=", string.Empty );

					mToken = at;
					mUserID = uid;
				}

				// The login button is only drawn once both values are non-empty.
				if ( !string.IsNullOrEmpty( mToken ) && !string.IsNullOrEmpty( mUserID ) && GUILayout.Button( "login", minHeightOption ) )
				{
					// PlayerPrefs is only written when the token differs from the stored one, so
					// logging in with a restored token keeps the first save time, and the 23-hour
					// window counts from that save.
					if ( mToken != PlayerPrefs.GetString( KEY_TOKEN ) )
					{
						PlayerPrefs.SetString( KEY_TOKEN, mToken );
						PlayerPrefs.SetString( KEY_USER_ID, mUserID );
						PlayerPrefs.SetString( KEY_SAVED_TIME, DateTime.Now.Ticks.ToString() );
					}
					CallComplete();
				}

				if ( GUILayout.Button( "cancel", minHeightOption ) )
				{
					// Stored keys are deleted only when the current token differs from the stored
					// one; either way the fields are cleared, so token and userID read empty
					// afterwards.
					if ( mToken != PlayerPrefs.GetString( KEY_TOKEN ) )
					{
						PlayerPrefs.DeleteKey( KEY_TOKEN );
						PlayerPrefs.DeleteKey( KEY_USER_ID );
						PlayerPrefs.DeleteKey( KEY_SAVED_TIME );
					}
					mToken = mUserID = string.Empty;
					CallComplete();
				}

				GUILayout.EndVertical();
			}
		}
		#endregion classes
	}
}
