using System.Collections.Generic;
using SimpleJSON;

namespace UnityVKPluginNS
{
	public static class VKJson
	{
		public const string KEY_REQUEST_ID = "request_id";

		/// <summary>
		/// the value under key, or null where json is no object or has no such key
		/// </summary>
		public static JSONNode GetValueOrNull( JSONNode json, string key )
		{
			JSONClass obj = ( json != null ) ? json.AsObject : null;
			if ( obj == null )
				return null;
			JSONNode node = obj[ key ];
			return ( node is JSONLazyCreator ) ? null : node;
		}

		/// <summary>
		/// {"key": "value", ..., "request_id": "callbackId"}
		/// </summary>
		public static JSONClass CreateJson( IDictionary<string, string> dictionary, int callbackId )
		{
			JSONClass json = new JSONClass();
			foreach ( KeyValuePair<string, string> e in dictionary )
			{
				json[ e.Key ] = e.Value;
			}
			json[ KEY_REQUEST_ID ] = callbackId.ToString();
			return json;
		}
	}
}
