using SimpleJSON;

namespace UnityVKPluginNS
{
	/// <summary>
	/// The end of an item order in the VK web page (showOrderBox):
	/// {"status": "success" | "fail" | "cancel", "order_id": 123, "error_code": 0}.
	/// </summary>
	public class VKOrderResult
	{
		public readonly string status;
		public readonly string orderID;
		public readonly int errorCode;

		public VKOrderResult( string status, string orderID, int errorCode )
		{
			this.status = status;
			this.orderID = orderID;
			this.errorCode = errorCode;
		}

		public static VKOrderResult Parse( JSONNode json )
		{
			return new VKOrderResult( json[ "status" ].Value, json[ "order_id" ].Value, json[ "error_code" ].AsInt );
		}
	}
}
