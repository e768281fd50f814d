// Stand-in for Unity's Application, RuntimePlatform, SystemInfo and Screen. The platform is this
// machine's unless a host or test sets it; the paths default to a folder in the temp directory. OpenURL
// and ExternalCall (the web page's JavaScript) are recorded for the host. SystemInfo reads this machine;
// the stand-in draws nothing, so its graphics device is the null device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
	}

	public static class Application
	{
		private static readonly string sRoot = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
		private static string sStreamingAssetsPath;
		private static string sPersistentDataPath;

		// every OpenURL, in order
		public static readonly List<string> openedURLs = new List<string>();

		// every ExternalCall: the JavaScript function and its arguments
		public static readonly List<(string function, object[] args)> externalCalls = new List<(string function, object[] args)>();

		public static RuntimePlatform platform { get; set; } = MachinePlatform();

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
		}

		public static string dataPath { get; set; } = Path.Combine(sRoot, "Data");

		// dataPath/StreamingAssets unless set
		public static string streamingAssetsPath
		{
			get { return sStreamingAssetsPath ?? Path.Combine(dataPath, "StreamingAssets"); }
			set { sStreamingAssetsPath = value; }
		}

		// the folder exists once read, as on a device
		public static string persistentDataPath
		{
			get
			{
				var path = sPersistentDataPath ?? Path.Combine(sRoot, "Persistent");
				Directory.CreateDirectory(path);
				return path;
			}
			set { sPersistentDataPath = value; }
		}

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			externalCalls.Add((functionName, args));
		}

		private static RuntimePlatform MachinePlatform()
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				return RuntimePlatform.WindowsPlayer;
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
				return RuntimePlatform.OSXPlayer;
			return RuntimePlatform.LinuxPlayer;
		}

		internal static void Reset()
		{
			openedURLs.Clear();
			externalCalls.Clear();
			platform = MachinePlatform();
			dataPath = Path.Combine(sRoot, "Data");
			sStreamingAssetsPath = null;
			sPersistentDataPath = null;
		}
	}

	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		// /etc/machine-id where there is one
		public static string deviceUniqueIdentifier { get; set; } = MachineId();

		public static string deviceModel
		{
			get { return ReadLine("/sys/class/dmi/id/product_name") ?? unsupportedIdentifier; }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static string graphicsDeviceVendor
		{
			get { return string.Empty; }
		}

		// megabytes
		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		public static string processorType
		{
			get
			{
				try
				{
					foreach (var line in File.ReadLines("/proc/cpuinfo"))
						if (line.StartsWith("model name"))
							return line.Substring(line.IndexOf(':') + 1).Trim();
				}
				catch (IOException) { }
				catch (UnauthorizedAccessException) { }
				return RuntimeInformation.ProcessArchitecture.ToString();
			}
		}

		// megabytes
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); }
		}

		private static string MachineId()
		{
			return ReadLine("/etc/machine-id") ?? unsupportedIdentifier;
		}

		private static string ReadLine(string path)
		{
			try
			{
				var text = File.ReadAllText(path).Trim();
				return text.Length > 0 ? text : null;
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
			return null;
		}

		internal static void Reset()
		{
			deviceUniqueIdentifier = MachineId();
		}
	}

	// no display here: the size is what the host sets (1024 x 768 unless set); dpi 0, Unity's unknown
	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static float dpi { get; set; }

		internal static void Reset()
		{
			width = 1024;
			height = 768;
			dpi = 0f;
		}
	}
}
