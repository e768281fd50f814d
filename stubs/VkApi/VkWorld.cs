// Stand-in for the data behind the VK API and OAuth servers: a small world of users and friendships built at start,
// and what the calls add to it (tokens, app users, app requests, group members, wall posts, photo uploads, saved
// photos). Each API method answers from this state and the request, with VK's answer shapes and error codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace VkApi
{
	public class VkException : Exception
	{
		public readonly int code;

		public VkException( int code, string message ) : base( message )
		{
			this.code = code;
		}
	}

	public class VkWorld
	{
		private const int TokenLifetime = 86400;
		private const int WallAlbumId = -14;
		private const string DefaultRedirect = "https://oauth.vk.com/blank.html";

		private record User( int id, string firstName, string lastName, int sex, string bdate, bool hasMobile )
		{
			public readonly SortedSet<int> friends = new SortedSet<int>();
		}

		private record Token( int userId, DateTime expires );

		private record AppRequest( int from, int to, string type );

		private class PhotoUpload
		{
			public int userId;
			public string photo;
			public string hash;
			public bool saved;
		}

		private readonly string mBaseUrl;
		private readonly Dictionary<int, User> mUsers = new Dictionary<int, User>();
		private readonly HashSet<int> mAppUsers = new HashSet<int>();
		private readonly Dictionary<string, Token> mTokens = new Dictionary<string, Token>();
		private readonly Dictionary<int, AppRequest> mRequests = new Dictionary<int, AppRequest>();
		private readonly HashSet<string> mMembers = new HashSet<string>();
		private readonly Dictionary<int, int> mLastPostIds = new Dictionary<int, int>();
		private readonly Dictionary<int, PhotoUpload> mUploads = new Dictionary<int, PhotoUpload>();
		private readonly HashSet<string> mPhotos = new HashSet<string>();
		private readonly Dictionary<string, Func<int, Dictionary<string, string>, JsonNode>> mMethods;
		private int mLastRequestId;
		private int mLastServer = 830000;
		private int mLastPhotoId = 456239000;

		public VkWorld( string baseUrl )
		{
			mBaseUrl = baseUrl;
			User[] users =
			{
				new User( 101, "Ivan", "Petrov", 2, "12.4.1990", true ), new User( 102, "Anna", "Smirnova", 1, "3.11", true ),
				new User( 103, "Petr", "Ivanov", 2, null, false ), new User( 104, "Olga", "Kuznetsova", 1, "25.1.1995", true ),
				new User( 105, "Sergey", "Popov", 2, null, true ), new User( 106, "Maria", "Sokolova", 1, "8.7.1988", false ),
				new User( 107, "Dmitry", "Lebedev", 2, null, true ),
			};
			foreach ( User user in users )
				mUsers[ user.id ] = user;
			int[,] friendships = { { 101, 102 }, { 101, 103 }, { 101, 104 }, { 101, 105 }, { 101, 106 }, { 102, 103 }, { 105, 107 } };
			for ( int i = 0; i < friendships.GetLength( 0 ); i++ )
			{
				mUsers[ friendships[ i, 0 ] ].friends.Add( friendships[ i, 1 ] );
				mUsers[ friendships[ i, 1 ] ].friends.Add( friendships[ i, 0 ] );
			}
			mAppUsers.UnionWith( new[] { 102, 104, 107 } );

			mMethods = new Dictionary<string, Func<int, Dictionary<string, string>, JsonNode>>
			{
				[ "users.get" ] = UsersGet,
				[ "friends.get" ] = FriendsGet,
				[ "friends.getAppUsers" ] = ( me, p ) => new JsonArray( mUsers[ me ].friends.Where( mAppUsers.Contains ).Select( id => (JsonNode)id ).ToArray() ),
				[ "apps.getFriendsList" ] = AppsGetFriendsList,
				[ "apps.sendRequest" ] = AppsSendRequest,
				[ "apps.deleteAppRequests" ] = AppsDeleteAppRequests,
				[ "groups.join" ] = ( me, p ) =>
				{
					// Any group_id text is taken, with no check that such a group exists, and
					// joining a second time answers 1 again.
					mMembers.Add( Need( p, "group_id" ) + ":" + me );
					return 1;
				},
				[ "groups.isMember" ] = ( me, p ) => mMembers.Contains( Need( p, "group_id" ) + ":" + UserParam( p, "user_id", me ) ) ? 1 : 0,
				[ "wall.post" ] = WallPost,
				[ "photos.getWallUploadServer" ] = PhotosGetWallUploadServer,
				[ "photos.saveWallPhoto" ] = PhotosSaveWallPhoto,
			};
		}

		public bool HasUser( string id )
		{
			int value;
			return int.TryParse( id, out value ) && mUsers.ContainsKey( value );
		}

		// OAuth implicit flow: the redirect address with the new token in its fragment, or null and the error.
		public string IssueToken( Dictionary<string, string> query, out string error )
		{
			// The account is chosen by a user_id query parameter, or is the lowest id (101) where
			// none is given, where real VK has the person sign in; scope is never read, so every
			// token may call every method, and the user becomes an app user at once.
			string userText = Optional( query, "user_id", null );
			int userId = mUsers.Keys.Min();
			error = null;
			if ( Optional( query, "client_id", null ) == null )
				error = "client_id is undefined";
			else if ( Optional( query, "response_type", null ) != "token" )
				error = "response_type must be token";
			else if ( userText != null && !( int.TryParse( userText, out userId ) && mUsers.ContainsKey( userId ) ) )
				error = "user_id is invalid";
			if ( error != null )
				return null;
			string redirect = Optional( query, "redirect_uri", DefaultRedirect );
			string token = RandomNumberGenerator.GetHexString( 64, true );
			mTokens[ token ] = new Token( userId, DateTime.UtcNow.AddSeconds( TokenLifetime ) );
			mAppUsers.Add( userId );
			return redirect + "#access_token=" + token + "&expires_in=" + TokenLifetime + "&user_id=" + userId;
		}

		// One API call: {"response": ...} or {"error": {error_code, error_msg, request_params}}.
		public JsonObject Call( string method, Dictionary<string, string> p )
		{
			try
			{
				Func<int, Dictionary<string, string>, JsonNode> handler;
				if ( !mMethods.TryGetValue( method, out handler ) )
					throw new VkException( 3, "Unknown method passed" );
				string tokenText;
				Token token;
				if ( !p.TryGetValue( "access_token", out tokenText ) || tokenText.Length == 0 )
					throw new VkException( 5, "User authorization failed: no access_token passed." );
				if ( !mTokens.TryGetValue( tokenText, out token ) )
					throw new VkException( 5, "User authorization failed: invalid access_token." );
				if ( token.expires < DateTime.UtcNow )
					throw new VkException( 5, "User authorization failed: access_token has expired." );
				return new JsonObject { [ "response" ] = handler( token.userId, p ) };
			}
			catch ( VkException e )
			{
				JsonArray requestParams = new JsonArray( Pair( "oauth", "1" ), Pair( "method", method ) );
				foreach ( KeyValuePair<string, string> pair in p )
				{
					if ( pair.Key != "access_token" )
						requestParams.Add( Pair( pair.Key, pair.Value ) );
				}
				JsonObject error = new JsonObject { [ "error_code" ] = e.code, [ "error_msg" ] = e.Message, [ "request_params" ] = requestParams };
				return new JsonObject { [ "error" ] = error };
			}
		}

		private static JsonObject Pair( string key, string value )
		{
			return new JsonObject { [ "key" ] = key, [ "value" ] = value };
		}

		private static VkException Invalid( string what )
		{
			return new VkException( 100, "One of the parameters specified was missing or invalid: " + what );
		}

		private static string Optional( Dictionary<string, string> p, string key, string fallback )
		{
			string value;
			return p.TryGetValue( key, out value ) && value.Trim().Length > 0 ? value.Trim() : fallback;
		}

		private static string Need( Dictionary<string, string> p, string key )
		{
			string value = Optional( p, key, null );
			if ( value == null )
				throw Invalid( key + " is undefined" );
			return value;
		}

		// The user named by p[key], fallback where the parameter is absent; an unknown user is refused.
		private int UserParam( Dictionary<string, string> p, string key, int fallback )
		{
			string text = Optional( p, key, null );
			int id;
			if ( text == null )
				return fallback;
			if ( !int.TryParse( text, out id ) || !mUsers.ContainsKey( id ) )
				throw Invalid( key + " is invalid" );
			return id;
		}

		private static string[] Items( Dictionary<string, string> p, string key, string fallback )
		{
			return Optional( p, key, fallback ).Split( ',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries );
		}

		private static string RequestType( Dictionary<string, string> p, string fallback )
		{
			string type = Optional( p, "type", fallback );
			if ( type != "invite" && type != "request" )
				throw Invalid( "type is invalid" );
			return type;
		}

		private JsonObject UserJson( int id, string[] fields )
		{
			User user = mUsers[ id ];
			JsonObject json = new JsonObject { [ "id" ] = user.id, [ "first_name" ] = user.firstName, [ "last_name" ] = user.lastName };
			foreach ( string field in fields )
			{
				if ( field == "sex" )
					json[ "sex" ] = user.sex;
				else if ( field == "bdate" && user.bdate != null )
					json[ "bdate" ] = user.bdate;
				else if ( field == "photo_200" )
					json[ "photo_200" ] = mBaseUrl + "/photo/" + user.id + "_200.png";
				else if ( field == "has_mobile" )
					json[ "has_mobile" ] = user.hasMobile ? 1 : 0;
			}
			return json;
		}

		// {count, items}: ids, or user objects with the fields where asked.
		private JsonObject List( IEnumerable<int> ids, bool asUsers, string[] fields )
		{
			JsonNode[] items = ids.Select( id => asUsers ? UserJson( id, fields ) : (JsonNode)id ).ToArray();
			return new JsonObject { [ "count" ] = items.Length, [ "items" ] = new JsonArray( items ) };
		}

		private JsonNode UsersGet( int me, Dictionary<string, string> p )
		{
			List<int> ids = new List<int>();
			foreach ( string item in Items( p, "user_ids", me.ToString() ) )
			{
				int id;
				if ( !int.TryParse( item, out id ) || !mUsers.ContainsKey( id ) )
					throw new VkException( 113, "Invalid user id" );
				ids.Add( id );
			}
			string[] fields = Items( p, "fields", string.Empty );
			return new JsonArray( ids.Select( id => (JsonNode)UserJson( id, fields ) ).ToArray() );
		}

		private JsonNode FriendsGet( int me, Dictionary<string, string> p )
		{
			string[] fields = Items( p, "fields", string.Empty );
			return List( mUsers[ UserParam( p, "user_id", me ) ].friends, fields.Length > 0, fields );
		}

		private JsonNode AppsGetFriendsList( int me, Dictionary<string, string> p )
		{
			bool appUsers = RequestType( p, "invite" ) == "request";
			IEnumerable<int> ids = mUsers[ me ].friends.Where( id => mAppUsers.Contains( id ) == appUsers );
			return List( ids, Optional( p, "extended", "0" ) == "1", Items( p, "fields", string.Empty ) );
		}

		private JsonNode AppsSendRequest( int me, Dictionary<string, string> p )
		{
			Need( p, "user_id" );
			int to = UserParam( p, "user_id", me );
			if ( !mUsers[ me ].friends.Contains( to ) )
				throw Invalid( "user_id is not a friend" );
			mRequests[ ++mLastRequestId ] = new AppRequest( me, to, RequestType( p, "request" ) );
			return mLastRequestId;
		}

		private JsonNode AppsDeleteAppRequests( int me, Dictionary<string, string> p )
		{
			foreach ( int id in mRequests.Where( e => e.Value.to == me ).Select( e => e.Key ).ToList() )
				mRequests.Remove( id );
			return 1;
		}

		private JsonNode WallPost( int me, Dictionary<string, string> p )
		{
			// owner_id must name a known user, so a community wall, which VK addresses with a
			// negative owner_id, is refused here, and any user's wall may be posted on with no
			// privacy settings applied.
			int owner = UserParam( p, "owner_id", me );
			string[] attachments = Items( p, "attachments", string.Empty );
			if ( Optional( p, "message", null ) == null && attachments.Length == 0 )
				throw Invalid( "message is empty or invalid" );
			foreach ( string attachment in attachments )
			{
				// Only photo attachments are checked, against the names photos.saveWallPhoto has
				// recorded; attachments of other kinds pass unchecked.
				if ( attachment.StartsWith( "photo" ) && !mPhotos.Contains( attachment ) )
					throw Invalid( "attachments is invalid: " + attachment );
			}
			int postId;
			mLastPostIds.TryGetValue( owner, out postId );
			mLastPostIds[ owner ] = ++postId;
			return new JsonObject { [ "post_id" ] = postId };
		}

		private JsonNode PhotosGetWallUploadServer( int me, Dictionary<string, string> p )
		{
			mUploads[ ++mLastServer ] = new PhotoUpload { userId = me };
			return new JsonObject { [ "upload_url" ] = mBaseUrl + "/upload?server=" + mLastServer, [ "album_id" ] = WallAlbumId, [ "user_id" ] = me };
		}

		// The upload server: takes the photo bytes for an upload address given by photos.getWallUploadServer.
		public JsonObject Upload( string serverText, byte[] photo )
		{
			int server;
			PhotoUpload upload;
			if ( !int.TryParse( serverText, out server ) || !mUploads.TryGetValue( server, out upload ) || upload.saved )
				return new JsonObject { [ "error" ] = "unknown upload server" };
			// Any bytes are taken as a photo: the MD5 of the file serves as the hash and its first
			// 12 hex digits as the photo name, so the photo text only echoes back what
			// photos.saveWallPhoto must match.
			upload.hash = Convert.ToHexStringLower( MD5.HashData( photo ?? new byte[ 0 ] ) );
			// as VK's upload server does, a form without a photo is taken and answers an empty photo
			if ( photo == null || photo.Length == 0 )
				return new JsonObject { [ "server" ] = server, [ "photo" ] = string.Empty, [ "hash" ] = upload.hash };
			upload.photo = "[{\"photo\":\"" + upload.hash.Substring( 0, 12 ) + "\",\"size\":" + photo.Length + ",\"server\":" + server + "}]";
			return new JsonObject { [ "server" ] = server, [ "photo" ] = upload.photo, [ "hash" ] = upload.hash };
		}

		private JsonNode PhotosSaveWallPhoto( int me, Dictionary<string, string> p )
		{
			string photo = Need( p, "photo" );
			string serverText = Need( p, "server" );
			string hash = Need( p, "hash" );
			int server;
			PhotoUpload upload;
			if ( !int.TryParse( serverText, out server ) || !mUploads.TryGetValue( server, out upload ) || upload.userId != me || upload.photo == null || upload.saved )
				throw Invalid( "server is invalid" );
			if ( upload.photo != photo )
				throw Invalid( "photos_list is invalid" );
			if ( upload.hash != hash )
				throw new VkException( 121, "Invalid hash" );
			upload.saved = true;
			int id = ++mLastPhotoId;
			mPhotos.Add( "photo" + me + "_" + id );
			// The saved photo object carries no sizes array, unlike VK's, which lists the stored
			// copies of the image.
			JsonObject json = new JsonObject { [ "id" ] = id, [ "album_id" ] = WallAlbumId, [ "owner_id" ] = me, [ "text" ] = string.Empty, [ "date" ] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
			return new JsonArray( json );
		}
	}
}
