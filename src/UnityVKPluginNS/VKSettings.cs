using System;

namespace UnityVKPluginNS
{
	/// <summary>
	/// The app's access rights (VK's scope bit mask); the ones the plug-in asks for.
	/// </summary>
	[Flags]
	public enum VKSettings
	{
		Friends = 2,
		Photos = 4,
		Wall = 8192,
		Groups = 262144,
		Email = 4194304
	}
}
