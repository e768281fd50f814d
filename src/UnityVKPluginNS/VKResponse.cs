using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
	/// <summary>
	/// A successful answer of the VK API: json is what VK sends under "response".
	/// </summary>
	public class VKResponse
	{
		/// <summary>
		/// the call answered ("method", "params", "request_id"), where the platform knows it; else null
		/// </summary>
		public readonly JSONNode request;
		public readonly JSONNode json;

		public VKResponse( JSONNode request, JSONNode json )
		{
			this.request = request;
			this.json = json;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			ToString( sb );
			return sb.ToString();
		}

		public void ToString( StringBuilder sb )
		{
			sb.AppendLine( "[VKResponse]" );
			string method = ( request != null ) ? request[ "method" ].Value : null;
			if ( !string.IsNullOrEmpty( method ) )
			{
				sb.Append( "method = " );
				sb.AppendLine( method );
			}
			sb.AppendLine( "json" );
			sb.AppendLine( ( json != null ) ? json.ToString() : "null" );
		}
	}
}
