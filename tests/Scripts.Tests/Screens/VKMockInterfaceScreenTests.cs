/*
 * Drives the mock VK login screen through the host's steps against the local API stub, reading the
 * screen with VKTestScreenTests.Run. The constructor starts the stub server, resets the SDK scene
 * and builds the host scene. The tests then click, paste or type, and check both the screen text
 * and the three PlayerPrefs keys the mock saves.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static VKTestScreenTests;

// VKMockInterface, the login screen on this machine, reached through VKTest's login as the host does.
public class VKMockInterfaceScreenTests
{
	public VKMockInterfaceScreenTests()
	{
		VkApiServer.Start();
		VkSdkReset.Scene();
		Host.BuildScene();
	}

	[Fact]
	public void PastedAnswerLogsInAndIsSaved()
	{
		Assert.EndsWith("[get token]|[try restore token]|token or full answer string (token and userID will be parsed automaticaly):|TextField:|user ID:|TextField:|[cancel]",
			Run("click:init", "click:login", "click:get token"));
		var url = Application.openedURLs.Last();
		// Get token opens the authorize URL carrying the app id and the requested scopes.
		Assert.StartsWith("https://oauth.vk.com/authorize?client_id=5000001&", url);
		Assert.Contains("&scope=email,friends,wall,groups,photos,nohttps&", url);

		var answer = Host.Paste();
		// The token is taken from the pasted answer's #access_token part; the screen must show it
		// with user id 101 parsed from the same answer.
		var token = Regex.Match(answer, "#access_token=(\\w+)&").Groups[1].Value;
		Assert.EndsWith("TextField: " + token + "|user ID:|TextField: 101|[login]|[cancel]", Run(answer));
		var screen = Run("click:login#2");
		Assert.Contains("[OnAuthComplete]|success: True|[VKAccessToken]|accessToken = " + token + "|userId = 101|", screen);
		Assert.StartsWith("[get user info]|[logout]|", screen);
		// After a successful login the token, the user id and a time are saved to PlayerPrefs.
		Assert.Equal(token, PlayerPrefs.GetString("vk.mock.token"));
		Assert.Equal("101", PlayerPrefs.GetString("vk.mock.user.id"));
		Assert.True(PlayerPrefs.HasKey("vk.mock.time"));
	}

	[Fact]
	public void RestoreTakesADayOldTokenAndCancelForgetsIt()
	{
		PlayerPrefs.SetString("vk.mock.token", "saved");
		PlayerPrefs.SetString("vk.mock.user.id", "7");
		// A token saved 24 hours ago is not restored while one saved 22 hours ago is, so the age
		// limit lies between them.
		PlayerPrefs.SetString("vk.mock.time", System.DateTime.Now.AddHours(-24).Ticks.ToString());
		Run("click:init", "click:login");
		// no user id: no login button
		Assert.EndsWith("TextField: abc|user ID:|TextField:|[cancel]", Run("type:abc"));
		Assert.EndsWith("TextField: abc|user ID:|TextField:|[cancel]", Run("click:try restore token"));
		PlayerPrefs.SetString("vk.mock.time", System.DateTime.Now.AddHours(-22).Ticks.ToString());
		Assert.EndsWith("TextField: saved|user ID:|TextField: 7|[login]|[cancel]", Run("click:try restore token"));

		// Typing a full answer URL fills both fields, parsing token xyz and user id 5.
		Assert.EndsWith("TextField: xyz|user ID:|TextField: 5|[login]|[cancel]", Run("type:https://oauth.vk.com/blank.html#access_token=xyz&expires_in=0&user_id=5&email=a@b.c"));
		Assert.DoesNotContain("[cancel]", Run("click:cancel"));
		// Cancel removes all three saved keys.
		Assert.False(PlayerPrefs.HasKey("vk.mock.token") || PlayerPrefs.HasKey("vk.mock.user.id") || PlayerPrefs.HasKey("vk.mock.time"));
	}
}
