// The stand-in's own engine loop (not a Unity class), for a host or a test. A frame runs, as Unity does:
// Start on scripts that have not started, Update on enabled scripts of active objects, the coroutines,
// OnGUI (between GuiScreen.BeginFrame and EndFrame), the coroutines waiting for the end of the frame,
// then the objects destroyed during the frame go, and game time moves on by Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class EngineRunner
	{
		internal static bool inFrame;
		internal static readonly List<Object> pendingDestroy = new List<Object>();

		// the coroutines that have not ended (a download in flight keeps its coroutine waiting)
		public static int runningCoroutines { get { return Coroutine.sRunning.Count; } }

		public static void RunFrame()
		{
			Time.frameCount++;
			inFrame = true;
			try
			{
				var scripts = Scripts();
				foreach (var mb in scripts)
					if (Runs(mb))
						EnsureStarted(mb);
				foreach (var mb in scripts)
					if (Runs(mb) && mb.mStarted)
						mb.CallMessage("Update");
				Coroutine.RunPhase(false);
				GuiScreen.BeginFrame();
				foreach (var mb in Scripts())
					if (Runs(mb))
					{
						EnsureStarted(mb);
						mb.CallMessage("OnGUI");
					}
				GuiScreen.EndFrame();
				Coroutine.RunPhase(true);
			}
			finally
			{
				inFrame = false;
			}
			foreach (var obj in pendingDestroy.ToArray())
				obj.DestroyNow();
			pendingDestroy.Clear();
			Time.time += Time.deltaTime;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				RunFrame();
		}

		// Runs frames until done() is true (checked before each frame); false when maxFrames frames did
		// not do it. It gives the thread up for a millisecond between frames, so that background work
		// (a download) goes on in real time.
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
					return true;
				RunFrame();
				Thread.Sleep(1);
			}
			return done();
		}

		// OnApplicationPause(paused) on the woken scripts of active objects
		public static void ApplicationPause(bool paused)
		{
			foreach (var mb in Scripts())
				if (Woken(mb))
					mb.CallMessage("OnApplicationPause", paused);
		}

		// OnApplicationQuit on the woken scripts of active objects
		public static void ApplicationQuit()
		{
			foreach (var mb in Scripts())
				if (Woken(mb))
					mb.CallMessage("OnApplicationQuit");
		}

		// Destroys every object (OnDestroy runs), drops the coroutines, and brings back the start state:
		// PlayerPrefs empty, the records (Application, AndroidJavaClass and its answers, Debug) cleared,
		// Application's platform and paths, Screen and SystemInfo.deviceUniqueIdentifier at their
		// defaults, game time and frame count at zero, and the GUI screen cleared.
		public static void Reset()
		{
			foreach (var go in GameObject.sAll.ToArray())
				if (go.transform.parent == null)
					go.DestroyNow();
			foreach (var go in GameObject.sAll.ToArray())
				go.DestroyNow();
			pendingDestroy.Clear();
			Coroutine.sRunning.Clear();
			PlayerPrefs.DeleteAll();
			Application.Reset();
			Screen.Reset();
			SystemInfo.Reset();
			AndroidJavaClass.Reset();
			Debug.Reset();
			Time.time = 0f;
			Time.frameCount = 0;
			GuiScreen.Reset();
		}

		private static List<MonoBehaviour> Scripts()
		{
			var result = new List<MonoBehaviour>();
			foreach (var go in GameObject.sAll)
				foreach (var c in go.mComponents)
				{
					var mb = c as MonoBehaviour;
					if (mb != null)
						result.Add(mb);
				}
			return result;
		}

		// awake, not destroyed, on an active object
		private static bool Woken(MonoBehaviour mb)
		{
			return !mb.mDestroyed && mb.mAwoken && mb.gameObject.activeInHierarchy;
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return Woken(mb) && mb.enabled;
		}

		private static void EnsureStarted(MonoBehaviour mb)
		{
			if (mb.mStarted)
				return;
			mb.mStarted = true;
			mb.CallMessage("Start");
		}
	}
}
