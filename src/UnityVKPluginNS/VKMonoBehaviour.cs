using UnityEngine;

namespace UnityVKPluginNS
{
	/// <summary>
	/// VKSdk's component: runs the SDK's coroutines; its object also holds the platform components.
	/// </summary>
	public class VKMonoBehaviour : MonoBehaviour
	{
	}
}
