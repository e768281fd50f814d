// Stand-in for Unity's AndroidJavaClass: there is no Java here. Each CallStatic is recorded in
// AndroidJavaClass.calls; it answers what the host set with SetAnswer for that class and method (an
// Exception answer is thrown, as a failing Java call), else the default of the type asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		// every CallStatic, in order: the Java class, the method and its arguments
		public static readonly List<(string className, string method, object[] args)> calls = new List<(string className, string method, object[] args)>();

		private static readonly Dictionary<(string, string), object> sAnswers = new Dictionary<(string, string), object>();

		private readonly string mClassName;

		public AndroidJavaClass(string className)
		{
			mClassName = className;
		}

		// what CallStatic of that class and method answers from now on; an Exception is thrown instead
		public static void SetAnswer(string className, string method, object answer)
		{
			lock (calls)
				sAnswers[(className, method)] = answer;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Call(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			var answer = Call(methodName, args);
			return answer == null ? default(ReturnType) : (ReturnType)answer;
		}

		private object Call(string methodName, object[] args)
		{
			object answer;
			lock (calls)
			{
				calls.Add((mClassName, methodName, args));
				sAnswers.TryGetValue((mClassName, methodName), out answer);
			}
			var exception = answer as Exception;
			if (exception != null)
				throw exception;
			return answer;
		}

		// no Java reference is held here, so there is nothing to release
		public void Dispose()
		{
		}

		internal static void Reset()
		{
			lock (calls)
			{
				calls.Clear();
				sAnswers.Clear();
			}
		}
	}
}
