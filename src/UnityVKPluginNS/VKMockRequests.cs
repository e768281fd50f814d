/*
 * Turns a VK API method call into a GET URL carrying the token and the escaped parameter values.
 * It runs the call as a coroutine on the SDK's behaviour, then raises OnApiResponse with the
 * parsed "response" node or OnApiError with a message, both keyed by the caller's request id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
	/// <summary>
	/// выполняет http запросы
	/// </summary>
	public class VKMockRequests
	{
		private const string REQUEST_URL = "https://api.vk.com/method/[METHOD_NAME]?[PARAMETERS]access_token=[ACCESS_TOKEN]&v=5.40";

		#region api

		/// <summary>
		/// arg1 - requestID
		/// </summary>
		public event Action<int, VKResponse> OnApiResponse;

		/// <summary>
		/// arg1 - requestID
		/// </summary>
		public event Action<int, VKError> OnApiError;

		public void Request( string token, string method, IDictionary<string, string> parameters, int requestID )
		{
			StringBuilder sb = new StringBuilder( REQUEST_URL );
			sb.Replace( "[METHOD_NAME]", method );
			sb.Replace( "[ACCESS_TOKEN]", token );
			StringBuilder sbParams = new StringBuilder();
			if ( parameters != null )
			{
				foreach ( KeyValuePair<string, string> e in parameters )
				{
					sbParams.Append( e.Key );
					sbParams.Append( '=' );
					sbParams.Append( Uri.EscapeDataString( e.Value ) );
					// Each pair ends with '&', so the template's access_token follows directly:
					// {"count":"5"} gives "?count=5&access_token=…". Only values are escaped, not
					// keys.
					sbParams.Append( '&' );
				}
			}
			sb.Replace( "[PARAMETERS]", sbParams.ToString() );

			VKSdk.instance.monoBehaviour.StartCoroutine( Send( sb.ToString(), requestID ) );
		}

		#endregion

		private IEnumerator Send( string url, int requestID )
		{
			WWW www = new WWW( url );
			yield return www;

			VKResponse apiResponse = null;
			try
			{
				// A network error, a JSON "error" node, or a body with neither node all end in
				// OnApiError with code 0 and the exception message.
				if ( !string.IsNullOrEmpty( www.error ) )
					throw new Exception( www.error );

				JSONNode response = JSON.Parse( www.text );
				JSONNode jsonResponse = VKJson.GetValueOrNull( response, "response" );
				if ( jsonResponse != null )
				{
					apiResponse = new VKResponse( null, jsonResponse );
				}
				else
				{
					JSONNode jsonError = VKJson.GetValueOrNull( response, "error" );
					if ( jsonError == null )
					{
						throw new Exception( "invalid response: " + www.text );
					}
					else
					{
						throw new Exception( jsonError.ToString() );
					}

				}
			}
			catch ( Exception e )
			{
				VKError apiError = new VKError( 0, null, null, e.Message );
				OnApiError( requestID, apiError );
			}
			// The success event is raised only after the request is disposed, and only if no
			// exception was caught.
			www.Dispose();
			if ( apiResponse != null )
				OnApiResponse( requestID, apiResponse );
		}
	}
}
