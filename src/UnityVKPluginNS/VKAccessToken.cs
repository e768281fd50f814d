using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
	/// <summary>
	/// The user's access token, with VK's key names when read from JSON:
	/// {"access_token": "...", "user_id": "...", "email": "..."}.
	/// </summary>
	public class VKAccessToken
	{
		private const string KEY_ACCESS_TOKEN = "access_token";
		private const string KEY_USER_ID = "user_id";
		private const string KEY_EMAIL = "email";

		public readonly string accessToken;
		public readonly string userId;
		public readonly string email;

		public VKAccessToken( string accessToken, string userId, string email )
		{
			this.accessToken = accessToken;
			this.userId = userId;
			this.email = email;
		}

		public bool isInvalid
		{
			get
			{
				return string.IsNullOrEmpty( accessToken ) || string.IsNullOrEmpty( userId );
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			ToString( sb );
			return sb.ToString();
		}

		public void ToString( StringBuilder sb )
		{
			sb.AppendLine( "[VKAccessToken]" );
			sb.Append( "accessToken = " );
			sb.AppendLine( accessToken );
			sb.Append( "userId = " );
			sb.AppendLine( userId );
			sb.Append( "email = " );
			sb.AppendLine( email );
		}

		/// <summary>
		/// null where the json holds no valid token (no user logged in)
		/// </summary>
		public static VKAccessToken Parse( JSONNode json )
		{
			VKAccessToken token = new VKAccessToken( json[ KEY_ACCESS_TOKEN ].Value, json[ KEY_USER_ID ].Value, json[ KEY_EMAIL ].Value );
			return token.isInvalid ? null : token;
		}
	}
}
