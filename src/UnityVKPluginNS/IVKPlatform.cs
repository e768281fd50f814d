using System;
using System.Collections.Generic;

namespace UnityVKPluginNS
{
	/// <summary>
	/// One way of reaching VK (Android plug-in, web page, mock) that VKSdk works through.
	/// </summary>
	public interface IVKPlatform
	{
		event Action<VKAccessToken> OnTokenHasExpired;
		event Action<VKAccessToken> OnReceivedNewToken;

		/// <summary>
		/// arg1 - requestID
		/// </summary>
		event Action<int, VKResponse> OnApiResponse;

		/// <summary>
		/// arg1 - requestID
		/// </summary>
		event Action<int, VKError> OnApiError;

		/// <summary>
		/// arg1 - requestID
		/// </summary>
		event Action<int, VKShareDialogResult> OnShareDialogResult;

		event Action<bool, VKAccessToken> OnInitComplete;
		event Action<bool, VKAccessToken> OnAuthComplete;

		void Init( string appID, string[] permissions );

		void Authorize( string[] permissions );

		void ForceLogout();

		void Request( string method, IDictionary<string, string> parameters, int requestID );

		void OpenShareDialog( IDictionary<string, string> parameters, int requestID );

		bool InstaledFromCatalog { get; }
	}
}
