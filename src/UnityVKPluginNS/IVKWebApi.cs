using System;

namespace UnityVKPluginNS
{
	/// <summary>
	/// Calls that only an app inside a VK web page has.
	/// </summary>
	public interface IVKWebApi
	{
		void ShowInviteBox();

		void RequestSettings( VKSettings flags, Action<VKSettings> onComplete );

		void OrderItem( string item, Action<VKOrderResult> callback );
	}
}
