/*
 * Runs the VKTest screen end to end through the host's steps against the VK API stub, checking the
 * rendered screen text. Run applies each step and fails if a step is not taken, then collapses
 * GuiScreen.Text into lines joined by '|'. LogIn clicks init, login and get token, feeds an answer
 * (the pasted one when null is passed), then clicks login#2. The constructor also settles the host
 * before any step runs.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The VKTest screen, driven by the host's steps (examples/Host) against stubs/VkApi.
public class VKTestScreenTests
{
	public VKTestScreenTests()
	{
		VkApiServer.Start();
		VkSdkReset.Scene();
		Host.BuildScene();
		Host.Settle();
	}

	// the screen after the steps: its lines trimmed and joined by '|'
	internal static string Run(params string[] steps)
	{
		foreach (var step in steps)
			Assert.True(Host.Step(step), step);
		// Whitespace around each newline collapses into one '|', so expected strings ignore
		// indentation.
		return Regex.Replace(GuiScreen.Text, @"\s*\n\s*", "|").Trim();
	}

	internal static string LogIn(string answer)
	{
		Run("click:init", "click:login", "click:get token");
		return Run(answer ?? Host.Paste(), "click:login#2");
	}

	[Fact]
	public void FromInitToLogout()
	{
		// The screenshot is removed first, so File.Exists later proves that save photo wrote it.
		var shot = Path.Combine(Application.persistentDataPath, "testScreenshot.png");
		File.Delete(shot);
		Assert.Equal("[init]", Run());
		Assert.StartsWith("[get user info]|[logout]|", LogIn(null));
		var screen = Run("click:get user info");
		Assert.StartsWith("[ ] get app friends|[get]|[save photo]|[ ] get invite list|[friends get list]|[delete app requests]|[group join]|[group is member]|[logout]|[Box: image 200x200]|", screen);

		screen = Run("click:get", "click:get app friends", "click:get", "click:friends get list");
		Assert.Contains("[OnGetFriends]|[VKResponse]|json|{\"count\":5,", screen);
		Assert.Contains("[OnGetAppFriends]|[VKResponse]|json|[102,", screen);
		// The '>...<' mark moves from 102 to 104 after click:104, showing which grid entry is
		// chosen.
		Assert.Matches(@"\|Grid: >102<( \| \d+)+\|\[send request\]\|\[logout\]", screen);

		screen = Run("click:104", "click:send request", "click:get invite list", "click:friends get list", "click:invite");
		Assert.Matches(@"\|Grid: 102( \| \d+)* \| >104<.*\|\[send request\]\|Grid: >\d+<.*\|\[invite\]\|\[logout\]", screen);
		Assert.Equal(2, Regex.Matches(screen, @"\[OnFriendsRequest\]\|\[VKResponse\]\|json\|\d+").Count);

		screen = Run("click:delete app requests", "click:group join", "click:group is member", "click:save photo");
		Assert.Contains("[OnDeleteAppRequests]|[VKResponse]|json|1|", screen);
		// joined, then a member
		Assert.Equal(2, Regex.Matches(screen, @"\[OnGroupPart\]\|\[VKResponse\]\|json\|1\b").Count);
		Assert.Contains("[VKShareDialogResult]|postID =|status = cancelled|error|null", screen);
		Assert.True(File.Exists(shot));

		screen = Run("click:logout");
		// After logout only login, the image and a disabled text area holding the log remain.
		Assert.StartsWith("[login]|[Box: image 200x200]|(disabled) TextArea: ", screen);
		Assert.EndsWith("]:call logout", screen);
		// 18 messages so far: the log shows the last 15
		Assert.Equal(15, Regex.Matches(screen, @"\[[\d.E-]+\]:").Count);
		// call init was among the first messages, older than the last 15, so it no longer shows.
		Assert.DoesNotContain("call init", screen);
		Assert.DoesNotContain(Debug.logs, l => l.type == LogType.Exception);
	}

	[Fact]
	public void AFailedUserInfoLeavesTheMenuLocked()
	{
		// The stub answers get user info for this token with an invalid access_token error, and
		// the menu stays at get user info and logout.
		LogIn("type:https://oauth.vk.com/blank.html#access_token=bad&expires_in=0&user_id=101");
		var screen = Run("click:get user info");
		Assert.StartsWith("[get user info]|[logout]|", screen);
		Assert.Contains("[OnGetUserInfo]|[VKError]", screen);
		Assert.Contains("invalid access_token", screen);
	}
}
