/*
 * Parses VK's error object with SimpleJSON into an immutable value and prints it as labelled
 * lines; the captcha fields stay null unless the object carries them, so ToString prints them only
 * then.
 */
using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
	/// <summary>
	/// An error of the VK API or of the plug-in (errorCode 0). VK sends it as
	/// {"error_code": 14, "error_msg": "...", "captcha_sid": "...", "captcha_img": "..."}.
	/// </summary>
	public class VKError
	{
		private const string KEY_ERROR_CODE = "error_code";
		private const string KEY_ERROR_MSG = "error_msg";
		private const string KEY_CAPTCHA_SID = "captcha_sid";
		private const string KEY_CAPTCHA_IMG = "captcha_img";

		public readonly int errorCode;
		public readonly string captchaSid;
		public readonly string captchaImg;
		public readonly string errorMessage;

		public VKError( int errorCode, string captchaSid, string captchaImg, string errorMessage )
		{
			this.errorCode = errorCode;
			this.captchaSid = captchaSid;
			this.captchaImg = captchaImg;
			this.errorMessage = errorMessage;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			ToString( sb );
			return sb.ToString();
		}

		public void ToString( StringBuilder sb )
		{
			sb.AppendLine( "[VKError]" );
			sb.Append( "errorCode = " );
			sb.AppendLine( errorCode.ToString() );
			sb.Append( "errorMessage = " );
			sb.AppendLine( errorMessage );
			// captchaImg is printed whenever captchaSid is present, even if the image key was
			// missing.
			if ( captchaSid != null )
			{
				sb.Append( "captchaSid = " );
				sb.AppendLine( captchaSid );
				sb.Append( "captchaImg = " );
				sb.AppendLine( captchaImg );
			}
		}

		/// <summary>
		/// reads VK's error object; null for null
		/// </summary>
		public static VKError ParseError( JSONClass json )
		{
			if ( json == null )
				return null;
			// error_code is read through AsInt, so a missing code gives 0, while the strings go
			// through GetString, so a missing one gives null instead of an empty string.
			return new VKError( json[ KEY_ERROR_CODE ].AsInt,
				GetString( json, KEY_CAPTCHA_SID ),
				GetString( json, KEY_CAPTCHA_IMG ),
				GetString( json, KEY_ERROR_MSG ) );
		}

		private static string GetString( JSONNode json, string key )
		{
			// GetValueOrNull tells a missing key from an empty value, since SimpleJSON answers a
			// placeholder node for an absent key.
			JSONNode node = VKJson.GetValueOrNull( json, key );
			return ( node != null ) ? node.Value : null;
		}
	}
}
