/*
 * Models backend messages as JSON dictionaries and arrays. A Command stores its name, a sequential
 * id, a creation time and a data object under fixed keys, and signs the data when it carries a
 * sign entry. CommandsPack holds commands in order and can slice, trim, save and reload them as
 * JSON text. BackEndResult wraps a response: it reads the total execution time and lazily wraps
 * the commands list and the fatal error entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Extensions;

namespace ALNOMEX
{
	// backend command
	public class Command : JsonObject
	{
		#region ISequentalIdGenerator - used to generate command id uniqueness
		private class DefaultSequentalIdGenerator : ISequentalIdGenerator
		{
			private long mId = 0;
			public long GetNextId() { return ++mId; }
		}
		/// <summary>
		/// Shared by every Command in the process; replacing it through SetupIdGenerator affects
		/// only commands built afterwards.
		/// </summary>
		private static ISequentalIdGenerator mIdSequence = new DefaultSequentalIdGenerator();
		public static void SetupIdGenerator(ISequentalIdGenerator generator)
		{
			if (generator == null) throw new ArgumentNullException("generator");
			mIdSequence = generator;
		}
		#endregion

		/// <summary>
		/// Every public constructor chains here first, so id, time and data are set before Name or
		/// the signature is written.
		/// </summary>
		protected Command(JsonObject data)
		{
			if (data == null) throw new ArgumentNullException();
			Id = mIdSequence.GetNextId();
			Time = DateTime.Now;
			Data = data;
		}
		public Command(string command, JsonObject data = null) : this(data ?? new JsonObject())
		{
			Name = command;
			// The time key is already filled by the chained constructor, so the digest covers the
			// stored time text; a sign value of "abc" becomes the MD5 of "abc" followed by that
			// time string.
			if (Data.Contains("sign"))
			{
				// Md5(hash + time)
				var sign = (string)Data["sign"];
				sign += (string)this["time"];
				Data["sign"] = Digest.MD5(sign);
			}
		}
		public Command(string command, object data) : this(command, JsonObject.FromObject(data)) { }

		public string Name { get { return (string)this["cmd"]; } set { this["cmd"] = value; } }
		public long Id { get { return (long)this["id"]; } set { this["id"] = value; } }
		public DateTime Time
		{
			// date format: 2012-11-30T15:33:18.9418879-05:00
			get
			{
				var value = (string)this["time"];
				// The stored text must be in round-trip "o" format, or ParseExact throws.
				return DateTime.ParseExact(value, "o", NumberFormatInfo.InvariantInfo);
			}
			set { this["time"] = StringConverter.ServerDateToString(value); }
		}
		public JsonObject Data { get { return (JsonObject)this["data"]; } set { this["data"] = value; } }
	}

	// array of commands
	public class CommandsPack : JsonArray
	{
		public CommandsPack() { }
		public CommandsPack(IList data) : base(data) { }
		public CommandsPack(Command a) { Add(a); }
		public CommandsPack(Command a, Command b) { Add(a, b); }
		public CommandsPack(params Command[] a) { Add(a); }

		/// <summary>
		/// Entries passed through the IList constructor, as Load does, never go through this check.
		/// </summary>
		public override int Add(object value)
		{
			if(!(value is Command)) throw new ArgumentException("Try add not a command in the commands pack.");
			return base.Add(value);
		}

		public void Add(Command a) { base.Add(a); }
		public void Add(Command a, Command b) { Add(a); Add(b); }
		public void Add(Command a, Command b, Command c) { Add(a); Add(b); Add(c); }
		public void Add(Command a, Command b, Command c, Command d) { Add(a); Add(b); Add(c); Add(d); }
		public void Add(params Command[] arr) { foreach (var x in arr) Add(x); }

		#region Pack helper methods
		private void check_range(int startIndex, int count)
		{
			if (startIndex < 0) throw new ArgumentOutOfRangeException("startIndex", startIndex.ToString());
			if (startIndex > Count) throw new ArgumentOutOfRangeException("startIndex", startIndex + " > " + this.Count);
			// With 5 commands, startIndex 3 and count 2 pass, while count 3 gives 6 > 5 and
			// throws.
			if (startIndex + count > Count) throw new ArgumentOutOfRangeException("count", "startIndex + count = " + startIndex + " > " + this.Count);
		}
		public CommandsPack Range(int startIndex, int count)
		{
			check_range(startIndex, count);
			var list = new List<object>(count);
			var to = startIndex + count;
			for (int i = startIndex; i < to; i++)
				list.Add(this[i]);
			return new CommandsPack(list);
		}

		public void RemoveRange(int startIndex, int count)
		{
			check_range(startIndex, count);
			// Each removal shifts later items left, so removing at startIndex count times deletes
			// the whole span.
			for (int i = 0; i < count; i++)
				RemoveAt(startIndex);
		}

		// saving and loading by files
		public void Save(string file)
		{
			System.IO.File.WriteAllText(file, ToString());
		}
		public static CommandsPack Load(string file)
		{
			if (!System.IO.File.Exists(file)) return new CommandsPack();
			var data = System.IO.File.ReadAllText(file);
			var json = MiniJSON.Json.Deserialize(data);
			if (json == null) return new CommandsPack();
			// The cast expects the file to hold a top-level JSON array; text that deserializes to
			// null yields an empty pack.
			return new CommandsPack((IList)json);
		}
		#endregion
	}

	public class CommandWarning : JsonObject
	{
		public CommandWarning(IDictionary data) : base(data) { }
		public long code { get { return (long)this["code"]; } }
		public string message { get { return (string)this["message"]; } }
	}

	// backend response root object
	public class BackEndResult : JsonObject
	{
		public BackEndResult(IDictionary data) : base(data) { }
		public BackEndResult(CommandStatus status, CommandCode code, string message) : this(new Hashtable(1))
		{
			fatalError = new CommandResult(status, code, message);
		}
		public double timeExecTotal
		{
			get
			{
				if (!Contains("timeExecTotal")) return 0.0;
				var value = this["timeExecTotal"];
				// The value may arrive as a double or long, or as text parsed with invariant
				// culture; anything else, or a missing key, reads as 0.
				if (value is Double || value is Int64) return Convert.ToDouble(value);
				double dbl;
				if (value is String && Double.TryParse(value.ToString(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out dbl))
					return dbl;
				return 0.0;
			}
		}
		private CommandsResult mResult;
		public CommandsResult result
		{
			get
			{
				// The wrapper is cached on first read. Replacing the commands entry through the
				// indexer afterwards does not refresh the cache, while the setter keeps both in
				// step and removes the key on null.
				if (mResult != null) return mResult;
				if (!Contains("commands")) return null;
				return mResult = new CommandsResult((IList)this["commands"]);
			}
			set
			{
				mResult = value;
				this["commands"] = value;
				if (value == null) Remove("commands");
			}
		}
		private CommandResult mFatal;
		public CommandResult fatalError
		{
			get
			{
				// Cached the same way as result, under the fatalError key.
				if (mFatal != null) return mFatal;
				if (!Contains("fatalError")) return null;
				return mFatal = new CommandResult((IDictionary)this["fatalError"]);
			}
			set
			{
				mFatal = value;
				this["fatalError"] = value;
				if (value == null) Remove("fatalError");
			}
		}
	}
}
