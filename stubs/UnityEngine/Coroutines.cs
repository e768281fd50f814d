// Stand-in for Unity's coroutines: YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction and Coroutine. A coroutine waits on null (or any other value) for the next
// frame, on WaitForSeconds for game time, on WaitForEndOfFrame for the end of the frame (after OnGUI),
// on a Coroutine until that one ends; a yielded IEnumerator (a CustomYieldInstruction such as WWW too)
// runs inline as a sub-coroutine. The coroutines of a destroyed or inactive object stop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// waits, a frame at a time, while keepWaiting is true
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		// the coroutines that have not ended, in start order
		internal static readonly List<Coroutine> sRunning = new List<Coroutine>();

		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoutine;
		private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		private object mWait;
		private int mWaitFrame;
		private float mResumeAt;
		private bool mDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			mOwner = owner;
			mRoutine = routine;
			mStack.Push(routine);
		}

		internal void Stop()
		{
			mDone = true;
			sRunning.Remove(this);
		}

		// runs on to the next yield that waits
		internal void Step()
		{
			while (mStack.Count > 0)
			{
				var top = mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (mDone)
					return;
				if (!more)
				{
					mStack.Pop();
					continue;
				}
				var current = top.Current;
				var nested = current as IEnumerator;
				if (nested != null)
				{
					mStack.Push(nested);
					continue;
				}
				mWait = current;
				mWaitFrame = Time.frameCount;
				var seconds = current as WaitForSeconds;
				if (seconds != null)
					mResumeAt = Time.time + seconds.mSeconds;
				return;
			}
			Stop();
		}

		private bool Ready(bool endOfFrame)
		{
			if (mWait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			var other = mWait as Coroutine;
			if (other != null)
				return other.mDone;
			if (Time.frameCount <= mWaitFrame)
				return false;
			return !(mWait is WaitForSeconds) || Time.time >= mResumeAt;
		}

		// one pass over the coroutines: after Update, or at the end of the frame
		internal static void RunPhase(bool endOfFrame)
		{
			foreach (var c in sRunning.ToArray())
			{
				if (c.mDone)
					continue;
				if (c.mOwner == null || !c.mOwner.gameObject.activeInHierarchy)
					c.Stop();
				else if (c.Ready(endOfFrame))
					c.Step();
			}
		}
	}
}
