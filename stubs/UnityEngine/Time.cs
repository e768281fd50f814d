// Stand-in for Unity's Time: game time moves on by a fixed step each frame (EngineRunner.RunFrame);
// realtimeSinceStartup is real time, from a stopwatch started with the engine.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch sClock = Stopwatch.StartNew();

		// game seconds at the start of this frame
		public static float time { get; internal set; }

		// the fixed step of game time per frame
		public static float deltaTime
		{
			get { return 1f / 30f; }
		}

		// the frames run so far, this one counted
		public static int frameCount { get; internal set; }

		public static float realtimeSinceStartup
		{
			get { return (float)sClock.Elapsed.TotalSeconds; }
		}
	}
}
