namespace UnityVKPluginNS
{
	/// <summary>
	/// Keeps the callbacks of pending calls under their requestID.
	/// </summary>
	public interface ICallbackProvider
	{
		/// <summary>
		/// Stores the callback and answers its requestID.
		/// </summary>
		int AquireCallback( object callback );

		/// <summary>
		/// Takes the callback out by requestID; null where there is none or it is of another type.
		/// </summary>
		TCallback ReleaseCallback<TCallback>( int requestID ) where TCallback : class;
	}
}
