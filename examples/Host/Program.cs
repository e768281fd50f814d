// The host example: it plays the engine's part for the test screen (VKTest) and no more. It builds the scene
// Unity would load (a camera, and a GameObject with VKTest whose AppID, groupID and screenshotCamera are set
// before it wakes), then for each argument, a step, runs frames until the screen settles and prints it.
//
// Steps:
//   click:LABEL     clicks the control with that label (click:LABEL#2: the second one with that label)
//   type:TEXT       types TEXT into the next text field drawn
//   paste           the user's browser: opens the last address the screen opened (Application.OpenURL),
//                   without following redirects, and types the line the page answers
// The VK addresses (https://api.vk.com, https://oauth.vk.com) reach stubs/VkApi through UNITY_URL_MAP, as
// the engine stand-in's WWW reads it. Usage: dotnet run --project examples/Host -- STEP...
using System;
using System.Net.Http;
using UnityEngine;
using UnityVKPluginNS.Test;

public static class Host
{
	public const string AppID = "5000001";
	public const string GroupID = "77";
	// frames a step may run before the host gives up waiting for the screen to settle
	public const int MaxFrames = 5000;

	public static int Main(string[] args)
	{
		BuildScene();
		Print("start", Settle());
		foreach (string arg in args)
		{
			string step = arg == "paste" ? Paste() : arg;
			Print(step == arg ? arg : arg + ", " + step, Step(step));
		}
		return 0;
	}

	public static VKTest BuildScene()
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		GameObject holder = new GameObject("VKTest");
		holder.SetActive(false);
		VKTest test = holder.AddComponent<VKTest>();
		test.AppID = AppID;
		test.groupID = GroupID;
		test.screenshotCamera = camera;
		holder.SetActive(true);
		return test;
	}

	// queues the step's input, runs the frame that takes it, then frames until the screen settles; false when
	// it did not
	public static bool Step(string step)
	{
		if (step.StartsWith("type:"))
			GuiScreen.QueueText(step.Substring("type:".Length));
		else if (step.StartsWith("click:"))
		{
			string label = step.Substring("click:".Length);
			int at = label.LastIndexOf('#');
			int number;
			if (at > 0 && int.TryParse(label.Substring(at + 1), out number) && number > 0)
				GuiScreen.QueueClick(label.Substring(0, at), number - 1);
			else
				GuiScreen.QueueClick(label);
		}
		else
			throw new ArgumentException("unknown step: " + step + " (click:LABEL, click:LABEL#N or type:TEXT)");
		EngineRunner.RunFrame();
		return Settle();
	}

	// settled: no coroutine waits (no download in flight) and a frame drew the same screen as the one before
	// (what a click changes shows in the frame after the click's)
	public static bool Settle()
	{
		string last = null;
		return EngineRunner.RunUntil(() =>
		{
			bool same = GuiScreen.Text == last && EngineRunner.runningCoroutines == 0;
			last = GuiScreen.Text;
			return same;
		}, MaxFrames);
	}

	// the user's browser: the step that types what the page last opened (Application.OpenURL) answers
	public static string Paste()
	{
		if (Application.openedURLs.Count == 0)
			throw new InvalidOperationException("paste: the screen has opened no address");
		return "type:" + Browse(Application.openedURLs[Application.openedURLs.Count - 1]);
	}

	// the page's answer to a GET of the address (mapped as UNITY_URL_MAP says), redirects not followed
	public static string Browse(string url)
	{
		using (HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
			return client.GetAsync(WWW.MapUrl(url)).Result.Content.ReadAsStringAsync().Result.Trim();
	}

	private static void Print(string step, bool settled)
	{
		Console.WriteLine("=== " + step + (settled ? string.Empty : " (not settled after " + MaxFrames + " frames)"));
		Console.WriteLine(GuiScreen.Text);
		Console.Out.Flush();
	}
}
