// The stand-in's own text screen of the IMGUI stand-in (no Unity name): the lines the controls of one
// frame wrote, and the input a host or a test queues for the next frame. EngineRunner calls
// BeginFrame before the frame's OnGUI calls and EndFrame after them.
//
// Lines: button "[label]", toggle "[x] label" / "[ ] label", label its text, "TextField: text",
// "TextArea: text" (further lines of the text indented under it, blank ones empty), "Grid: a | >b< | c" (b selected),
// "[Box: image WxH]"; "(disabled) " before a control drawn while GUI.enabled is false; two spaces of
// indentation for each open layout group (area, scroll view, vertical, horizontal).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public static class GuiScreen
	{
		private class Pending
		{
			public string label;
			public int index;
		}

		private static readonly object sLock = new object();
		private static readonly List<Pending> sQueued = new List<Pending>();
		private static readonly List<Pending> sActive = new List<Pending>();
		private static readonly Dictionary<string, int> sDrawn = new Dictionary<string, int>();
		private static readonly StringBuilder sLines = new StringBuilder();
		private static string sQueuedText;
		private static int sDepth;
		private static string sText = string.Empty;

		// the screen of the last finished frame, one control a line
		public static string Text { get { return sText; } }

		// clicks, in the next frame, the index-th clickable control (button, toggle, grid item) with that
		// label; a click that finds no such control in that frame is dropped
		public static void QueueClick(string label, int index = 0)
		{
			lock (sLock) sQueued.Add(new Pending { label = label, index = index });
		}

		// typed into the next enabled text field or area drawn, which answers it once instead of its value
		public static void QueueText(string text)
		{
			lock (sLock) sQueuedText = text;
		}

		internal static void BeginFrame()
		{
			lock (sLock)
			{
				sActive.Clear();
				sActive.AddRange(sQueued);
				sQueued.Clear();
			}
			sDrawn.Clear();
			sLines.Clear();
			sDepth = 0;
			GUI.matrix = Matrix4x4.identity;
			GUI.enabled = true;
		}

		internal static void EndFrame()
		{
			foreach (var click in sActive)
				Debug.LogWarning("[GuiScreen] nothing to click: " + click.label + " #" + click.index);
			sActive.Clear();
			sText = sLines.ToString().TrimEnd('\n');
		}

		internal static void Reset()
		{
			lock (sLock)
			{
				sQueued.Clear();
				sQueuedText = null;
			}
			BeginFrame();
			sText = string.Empty;
		}

		internal static void Indent(int delta)
		{
			sDepth = System.Math.Max(0, sDepth + delta);
		}

		internal static void Write(string line)
		{
			var indent = new string(' ', sDepth * 2);
			var parts = (line ?? string.Empty).Replace("\r\n", "\n").TrimEnd('\n', '\r').Split('\n');
			sLines.Append(indent).Append(GUI.enabled ? string.Empty : "(disabled) ").Append(parts[0]).Append('\n');
			for (int i = 1; i < parts.Length; i++)
				sLines.Append(parts[i].Length == 0 ? string.Empty : indent + "  " + parts[i]).Append('\n');
		}

		// true when a queued click lands on this control; a disabled control takes the click and ignores it
		internal static bool Click(string label)
		{
			int index;
			sDrawn.TryGetValue(label, out index);
			sDrawn[label] = index + 1;
			var click = sActive.Find(x => x.label == label && x.index == index);
			if (click == null) return false;
			sActive.Remove(click);
			return GUI.enabled;
		}

		internal static string TakeText()
		{
			if (!GUI.enabled) return null;
			lock (sLock)
			{
				var text = sQueuedText;
				sQueuedText = null;
				return text;
			}
		}
	}
}
