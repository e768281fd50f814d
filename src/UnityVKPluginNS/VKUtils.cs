/*
 * Builds a text report of an API result: the prefix line, then whichever of response and error is
 * non-null, each written by its own ToString(StringBuilder).
 */
using System.Text;

namespace UnityVKPluginNS
{
	public static class VKUtils
	{
		public static string GenerateResponseMessage( string prefix, VKResponse response, VKError error )
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine( prefix );
			if ( response != null )
			{
				response.ToString( sb );
			}
			if ( error != null )
			{
				error.ToString( sb );
			}
			return sb.ToString();
		}
	}
}
