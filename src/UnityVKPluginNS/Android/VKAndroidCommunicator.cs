/*
 * Sends SDK calls to the Android side by invoking static methods on one Java class, passing each
 * request as a JSON string. Every call needs the class handle created in InternalAwake. It also
 * asks the Java side whether the app was installed from a catalog.
 */
using System;
using UnityEngine;

namespace UnityVKPluginNS.Android
{
	public class VKAndroidCommunicator : VKCommunicator
	{
        private const string 	JAVA_CLASS_NAME 			= "com.gallator.vk.unity.VKUnityCommunicator";
		private const string 	JAVA_METHOD_NAME_INIT			= "UnityCall_Init";
		private const string 	JAVA_METHOD_NAME_FORCE_LOGOUT 	= "UnityCall_ForceLogout";
		private const string 	JAVA_METHOD_NAME_CALL_API 		= "UnityCall_CallAPI";
		private const string 	JAVA_METHOD_NAME_AUTHORIZE 		= "UnityCall_Authorize";
		private const string 	JAVA_METHOD_NAME_OPEN_SHARE_DIALOG 	= "UnityCall_OpenShareDialog";
	private const string    JAVA_METHOD_NAME_INSTALED_FROM_CATALOG  = "IsInstaledFromCatalog";

		/// <summary>
		/// Handle to the Java class; all calls are static, so no Java object instance is kept.
		/// </summary>
		private AndroidJavaClass mJavaCommunicator;
		
		protected override void InternalAwake ()
		{
			mJavaCommunicator = new AndroidJavaClass(JAVA_CLASS_NAME);
		}
		
		protected override void CallNativeInit (string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_INIT, new object[]{jsonStr});
		}
		
		protected override void CallNativeAuthorize (string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_AUTHORIZE, new object[]{jsonStr});
		}

		protected override void CallNativeCallAPI (string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_CALL_API, new object[] { jsonStr });
		}
		
		protected override void CallNativeForceLogout ()
		{
			// Logout sends no payload.
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_FORCE_LOGOUT);
		}
		
		protected override void CallNativeOpenShareDialog (string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_OPEN_SHARE_DIALOG, new object[]{jsonStr});
		}

	public override bool InstaledFromCatalog
	{
		get
		{
			// Any exception from the Java call is reported through the log helper and answered as
			// false, so callers never get an exception from this property.
			try
			{
				return mJavaCommunicator.CallStatic<bool>(JAVA_METHOD_NAME_INSTALED_FROM_CATALOG);
			}
			catch(Exception ex)
			{
				ALNOMEX.Log.ReportException(ex, false);
				return false;
			}
		}
	}
	}
}
