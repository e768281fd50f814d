/*
 * Declares the status and code of a backend command and wraps its result as a JsonObject keyed
 * "status", "code" and "message", next to an id-generator interface and a list type for the
 * results of a pack.
 */
using System.Collections;

namespace ALNOMEX
{
	public interface ISequentalIdGenerator
	{
		long GetNextId();
	}

	public enum CommandStatus
	{
		Ok,
		Error,
		Fatal,
	}

	public enum CommandCode
	{
		None,
		NetworkError,
		ServerError,
	}

	// result of one backend command
	public class CommandResult : JsonObject
	{
		public CommandResult(IDictionary data) : base(data) { }
		/// <summary>
		/// Enums are stored by name, e.g. CommandStatus.Error as "Error", which the getters read
		/// back through GetEnum.
		/// </summary>
		public CommandResult(CommandStatus status, CommandCode code, string message) : this(new Hashtable(3))
		{
			this["status"] = status.ToString();
			this["code"] = code.ToString();
			this["message"] = message;
		}
		public CommandStatus status { get { return GetEnum<CommandStatus>("status"); } }
		public CommandCode code { get { return GetEnum<CommandCode>("code"); } }
		public string message { get { return GetString("message"); } }
	}

	// results of the commands of a pack
	public class CommandsResult : JsonArray
	{
		public CommandsResult(IList data) : base(data) { }
	}
}
