/*
 * A test screen drives the SDK by hand through immediate-mode GUI buttons. It can initialize, log
 * in, fetch the profile and friends, send requests and invites, join a group and share a
 * screenshot. Awake subscribes to the SDK's token and init/auth events, and every event and
 * request callback feeds AddMessage, which keeps a rolling log. OnGUI draws according to SDK
 * state: the init button until initialized, then login until logged in, then the user-info button
 * until the avatar has loaded, and only then the other actions. Friend ID arrays filled by the
 * friends-list reply unlock the request and invite grids.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityVKPluginNS;
using System.IO;
using SimpleJSON;

namespace UnityVKPluginNS.Test
{
	public class VKTest : MonoBehaviour
	{
		/// <summary>
		/// Permission scopes passed to both Init and Authorize, so both calls ask for the same set.
		/// </summary>
		private static readonly string[] PERMS = new string[] { "email", "friends", "wall", "groups", "photos", "nohttps" };

		/// <summary>
		/// Upper bound on entries kept in the on-screen log; AddMessage drops the oldest once the
		/// queue holds this many.
		/// </summary>
		private const int MAX_MESSAGES = 15;

		public string	AppID;
		public string	groupID;
		public Camera	screenshotCamera;

		/// <summary>
		/// Set only when the profile photo download finishes; while null, OnGUI shows just the
		/// user-info button, so loading the avatar is what unlocks the other actions.
		/// </summary>
		private Texture2D 	mUserAvatar;		

		private Vector2 	mScrollPos;

		/// <summary>
		/// Toggle state: when set, the get button asks for friends who use the app instead of the
		/// full friend list.
		/// </summary>
		private bool 		mGetAppFriends;
		/// <summary>
		/// Filled by OnFriendsGetList from a request-type list; null until then, which keeps the
		/// send-request grid hidden.
		/// </summary>
		private string[]	mAppFriendsIDs;
		private int 		mSelectedAppFriendIndex;

		/// <summary>
		/// Filled the same way from an invite-type list; stays null until a non-empty invite list
		/// comes back.
		/// </summary>
		private string[]	mInviteFriendsIDs;
		private int 		mSelectedInviteFriendsIndex;
		/// <summary>
		/// Read when the friends list is requested and read again when the reply arrives to pick
		/// which array to fill, so flipping it in between routes the result to the other array.
		/// </summary>
		private bool		mGetInviteList;

		private Queue<string>	mMessages;
		/// <summary>
		/// Rebuilt from the queue on every AddMessage so OnGUI only has to draw a ready string.
		/// </summary>
		private string			mDisplayMessages;

		private void Awake()
		{
			// Created before the event subscriptions, since any handler may call AddMessage.
			mMessages = new Queue<string>();

			VKSdk.instance.OnTokenHasExpired	+= OnTokenHasExpired;
			VKSdk.instance.OnReceivedNewToken	+= OnReceivedNewToken;
			VKSdk.instance.OnInitComplete 		+= OnInitComplete;
            VKSdk.instance.OnAuthComplete 		+= OnAuthComplete;
		}

		private void OnDestroy()
		{
			VKSdk.instance.OnTokenHasExpired	-= OnTokenHasExpired;
			VKSdk.instance.OnReceivedNewToken	-= OnReceivedNewToken;
			VKSdk.instance.OnInitComplete 		-= OnInitComplete;
			VKSdk.instance.OnAuthComplete 		-= OnAuthComplete;
		}

		private void OnApplicationPause(bool paused)
		{
			AddMessage("OnAppliationPause: " + paused);
		}

		private void OnGUI()
		{
			Matrix4x4 oldMatrix = GUI.matrix;
			// Everything drawn by IMGUI is scaled by two, so the scroll view sized to half the
			// screen below ends up covering the whole screen.
			Matrix4x4 newMatrix = Matrix4x4.Scale(new Vector3(2, 2, 2));			
			GUI.matrix = oldMatrix * newMatrix;

			mScrollPos = GUILayout.BeginScrollView(mScrollPos, GUILayout.Width(Screen.width / 2f), GUILayout.Height(Screen.height / 2f));
			GUILayout.BeginVertical();

			if(VKSdk.instance.initialized)
			{
				if(VKSdk.instance.isLoggedIn)
				{					
					if(mUserAvatar == null)
					{
						DrawGetUserInfoSection();
					}
					else
					{
						DrawGetFriendsSection();
						DrawWallPost();
						DrawFriendsGetList();
						DrawDeleteAppRequests();
						DrawGroupPart();

						// Each grid appears only once its array has been filled by a friends-list
						// reply.
						if(mAppFriendsIDs != null)
							DrawAppFriendsRequest();
						if(mInviteFriendsIDs != null)
							DrawInviteFriendsRequest();
					}	

					if(GUILayout.Button("logout"))
					{
						AddMessage("call logout");
						VKSdk.instance.ForceLogout();
					}				
				}
				else
				{	
					DrawLoginSection();				
				}
			}
			else
			{
				if (GUILayout.Button("init"))
				{
					AddMessage("call init");
					VKSdk.instance.Init (AppID, PERMS);
				}
			}

			if (mUserAvatar != null)
			{
				GUILayout.Box(mUserAvatar);
			}

			if(!string.IsNullOrEmpty(mDisplayMessages))
			{
				// Disabling the GUI makes the text area read-only while still showing its text;
				// re-enabling right after keeps later controls usable.
				GUI.enabled = false;
				GUILayout.TextArea(mDisplayMessages);
				GUI.enabled = true;
			}
			
			GUILayout.EndVertical();
			GUILayout.EndScrollView();
		}

		private void AddMessage(string message)
		{
			// Evicting before enqueueing keeps the queue at MAX_MESSAGES: with 15 entries, the
			// oldest goes and the new one becomes the 15th.
			if(mMessages.Count >= MAX_MESSAGES)
			{
				mMessages.Dequeue();
			}

			// Prefixes the seconds since startup, giving entries such as "[12.5]:call init".
			message = string.Format("[{0}]:{1}", Time.realtimeSinceStartup, message);
			mMessages.Enqueue(message);
			// The whole log is joined again each time, oldest first, one entry per line.
			StringBuilder sb = new StringBuilder();
			foreach(string msg in mMessages)
			{
				sb.AppendLine(msg);
			}
			mDisplayMessages = sb.ToString();
		}

		private void DrawLoginSection()
		{
			GUILayout.BeginHorizontal();

            if (GUILayout.Button("login"))
            {
                VKSdk.instance.Authorize(PERMS);
            }

			GUILayout.EndHorizontal();
		}

		// login stuff
		private void OnInitComplete(bool success, VKAccessToken token)
        {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine("[OnInitComplete]");
			sb.AppendLine("success: " + success);
			// Init can finish without a token, so a null token is noted in the log instead of
			// printed.
			if(token != null)
			{
				token.ToString(sb);
			}
			else
			{
				sb.AppendLine("token is null");
			}
			AddMessage(sb.ToString());
        }

        private void OnAuthComplete(bool success, VKAccessToken token)
        {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine("[OnAuthComplete]");
			sb.AppendLine("success: " + success);
			if(token != null)
			{
				token.ToString(sb);
			}
			else
			{
				sb.AppendLine("token is null");
			}
			AddMessage(sb.ToString());
        }

		private void OnTokenHasExpired(VKAccessToken token)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("[OnTokenHasExpired]");
			token.ToString(sb);
			AddMessage(sb.ToString());
		}

		private void OnReceivedNewToken(VKAccessToken token)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("[OnReceivedNewToken]");
			token.ToString(sb);
			AddMessage(sb.ToString());
		}

		private void DrawGetUserInfoSection()
		{
			if(GUILayout.Button("get user info"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				// photo_200 is requested so that TryLoadUserPhoto can find the avatar URL in the
				// reply.
				requestParams.Add("fields", "sex,bdate,photo_200");
				VKSdk.instance.Request("users.get", requestParams, OnGetUserInfo);
			}
		}

		private void OnGetUserInfo(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnGetUserInfo]", response, error);

			// Only a non-null response carries JSON to read; any error has already been logged
			// above.
			if(response != null)
			{
				TryLoadUserPhoto(response.json);
			}
		}

		private void TryLoadUserPhoto(JSONNode json)
		{
			if(json == null)
				return;

			Debug.Log("[VKTest] TryLoadUserPhoto()");
			// users.get replies with an array of users, and the first element is read as the
			// signed-in user.
			JSONArray jsonArr = json.AsArray;
			if(jsonArr == null)
			{
				Debug.Log("[VKTest] jsonArr is null");
				return;
			}
			
			string photoUrl = jsonArr[0]["photo_200"].Value;
			// An empty Value, as for a missing field, skips the download and leaves the avatar
			// null.
			if(!string.IsNullOrEmpty(photoUrl))
			{
				StartCoroutine(LoadPhoto(photoUrl));
			}
		}

		/// <summary>
		/// Waits on the download as a coroutine, then stores the texture; assigning mUserAvatar is
		/// what switches OnGUI to the full set of actions.
		/// </summary>
		private IEnumerator LoadPhoto(string url)
		{
			Debug.Log("[VKTest] LoadPhoto()");
			WWW www = new WWW(url);
			yield return www;
			mUserAvatar = www.texture;
		}

		private void DrawGetFriendsSection()
		{
			GUILayout.BeginHorizontal();

			mGetAppFriends = GUILayout.Toggle (mGetAppFriends, "get app friends");
			if (GUILayout.Button("get"))
			{
				if(mGetAppFriends)
				{
					// Passes null parameters because this call is sent without arguments.
					VKSdk.instance.Request("friends.getAppUsers", null, OnGetAppFriends);
				}
				else
				{
					Dictionary<string, string> requestParams = new Dictionary<string, string>();
					requestParams.Add("fields", "sex, bdate, photo_200, has_mobile");
					VKSdk.instance.Request("friends.get", requestParams, OnGetFriends);
				}		
			}

			GUILayout.EndHorizontal();
		}

		private void OnGetAppFriends(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnGetAppFriends]", response, error);
		}

        private void OnGetFriends(VKResponse response, VKError error)
        {
            LogRequestCallback("[OnGetFriends]", response, error);
        }

		/// <summary>
		/// All request callbacks share this single path into the log.
		/// </summary>
		private void LogRequestCallback(string callbackName, VKResponse response, VKError error)
		{
			AddMessage(VKUtils.GenerateResponseMessage(callbackName, response, error));
		}

		private void DrawDeleteAppRequests()
		{
			if(GUILayout.Button("delete app requests"))
			{
				VKSdk.instance.Request("apps.deleteAppRequests", null, OnDeleteAppRequests);
			}
		}

		private void OnDeleteAppRequests(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnDeleteAppRequests]", response, error);		
		}

		private void DrawGroupPart()
		{
			if(GUILayout.Button("group join"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("group_id", groupID);
				VKSdk.instance.Request("groups.join", requestParams, OnGroupPart);
			}
			if(GUILayout.Button("group is member"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("group_id", groupID);
				// Takes the user id from the current access token, which exists here because OnGUI
				// draws this section only while logged in.
				requestParams.Add("user_id", VKSdk.instance.accessToken.userId);
				VKSdk.instance.Request("groups.isMember", requestParams, OnGroupPart);
			}
		}

		private void OnGroupPart(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnGroupPart]", response, error);		
		}

		private void DrawFriendsGetList()
		{			
			GUILayout.BeginHorizontal();
			mGetInviteList = GUILayout.Toggle (mGetInviteList, "get invite list");
			if(GUILayout.Button("friends get list"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				// Asks for either invite or request candidates; the same flag later decides which
				// array the reply fills.
				requestParams.Add("type", mGetInviteList ? "invite" : "request");
				VKSdk.instance.Request("apps.getFriendsList", requestParams, OnFriendsGetList);
			}

			GUILayout.EndHorizontal();
		}

		private void OnFriendsGetList(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnFriendsGetList]", response, error);

			if(response == null)
				return;

			// The list is read from items; a missing or empty list leaves both arrays as they
			// were.
			JSONArray friends = response.json["items"].AsArray;

			if(mGetInviteList)
			{
				FillFriendsIDs(ref mInviteFriendsIDs, friends);
				mSelectedInviteFriendsIndex = 0;
			}
			else
			{
				FillFriendsIDs(ref mAppFriendsIDs, friends);
				mSelectedAppFriendIndex = 0;
			}
		}

		/// <summary>
		/// Takes the array by ref so it can replace the caller's field; an empty or missing list
		/// returns early and keeps the previous IDs.
		/// </summary>
		private void FillFriendsIDs(ref string[] friendIDs, JSONArray friendsJson)
		{
			if(friendsJson == null || friendsJson.Count == 0)
				return;

			AddMessage(friendsJson.ToString());
			friendIDs = new string[friendsJson.Count];
			for(int i = 0; i < friendsJson.Count; i++)
			{
				// Each item is taken as a bare ID string, one per grid button.
				friendIDs[i] = friendsJson[i].Value;
			}
		}

		private void DrawInviteFriendsRequest()
		{
			// Three columns; the selected index picks the ID sent as user_id.
			mSelectedInviteFriendsIndex = GUILayout.SelectionGrid(mSelectedInviteFriendsIndex, mInviteFriendsIDs, 3);
			if(GUILayout.Button("invite"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("user_id", mInviteFriendsIDs[mSelectedInviteFriendsIndex]);
				// Type invite marks this as an invitation; name and key carry the same fixed value
				// on both request paths.
				requestParams.Add("type", "invite");
                requestParams.Add("text", "Invite");
				requestParams.Add("name", "uniq_request");
				requestParams.Add("key", "uniq_request");
				VKSdk.instance.Request("apps.sendRequest", requestParams, OnFriendsRequest);
			}
		}

		private void DrawAppFriendsRequest()
		{
			mSelectedAppFriendIndex = GUILayout.SelectionGrid(mSelectedAppFriendIndex, mAppFriendsIDs, 3);
			if(GUILayout.Button("send request"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("user_id", mAppFriendsIDs[mSelectedAppFriendIndex]);
				requestParams.Add("text", "Eager to get started? This page gives a good introduction in how to get started with Requests.");
				requestParams.Add("name", "uniq_request");
                requestParams.Add("key", "uniq_request");
				VKSdk.instance.Request("apps.sendRequest", requestParams, OnFriendsRequest);
			}
		}

		private void OnFriendsRequest(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnFriendsRequest]", response, error);
		}

		private void DrawWallPost()
		{
			// Writes a screenshot from screenshotCamera into persistent storage, and only when
			// that succeeds opens the share dialog with the file path; the dialog result is just
			// logged.
			if(GUILayout.Button("save photo"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				string dir = Application.persistentDataPath;
				string fileName = Path.Combine(dir, "testScreenshot.png");

				if(ScreenshotMaker.SaveScreenToFile(screenshotCamera, fileName))
				{
					requestParams.Add("photoFile", fileName);
					requestParams.Add("link", "http://ixvevik.com/");
					requestParams.Add("linkCaption", "ixvevik");
					requestParams.Add("text", "join us" );
					requestParams.Add("title", "title");
					VKSdk.instance.OpenShareDialog(requestParams, OnSharedDialogResult);
				}
			}
		}

        private void OnPhotoSaved(VKWallPhotoSaver saver)
        {
			// Unsubscribes from the static event first, so this handler runs once per
			// subscription.
			VKWallPhotoSaver.OnComplete -= OnPhotoSaved;
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("[OnPhotoSaved]");
			if(saver.isCompletedSuccessful)
            {
				// On success the saver's attachment string goes to the share dialog as photo
				// instead of a file path.
				sb.AppendFormat("Completed successful: {0}\n", saver.attachmentStr);

				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("photo", saver.attachmentStr);
				requestParams.Add("link", "http://ixvevik.com/");
				requestParams.Add("linkCaption", "ixvevik");
				requestParams.Add("text", "join us" );
				requestParams.Add("title", "title");
				VKSdk.instance.OpenShareDialog(requestParams, OnSharedDialogResult);
			}
			else
			{
				sb.AppendLine("error");
			}
			// An error is appended whether or not the save counted as successful.
			if(saver.error != null)
			{
                saver.error.ToString(sb);			
            }
			AddMessage(sb.ToString());
        }

        private void MakeWallPost(VKWallPhotoSaver saver)
        {
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			// owner_id is the signed-in user, so the post goes to their own wall with the saved
			// photo attached.
			requestParams.Add("owner_id", VKSdk.instance.accessToken.userId);
			requestParams.Add("message", "from Unity with love");
            requestParams.Add("attachments", saver.attachmentStr);

            VKSdk.instance.Request("wall.post", requestParams, OnWallPostComplete);
        }

		private void OnSharedDialogResult(VKShareDialogResult result)
		{
			AddMessage(result.ToString());
		}

        private void OnWallPostComplete(VKResponse response, VKError error)
        {
			LogRequestCallback("[OnWallPostComplete]", response, error);
        }
	}
}
