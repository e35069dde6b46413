/*
 * Covers the in-game chat panel and the host's admin panel: sending lines, the unread counter, the
 * cap of 50 lines, granting or taking build and destroy rights, removing a player, hiding the
 * admin entry from a guest, and opening and closing each panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatAdminTests : Harness
{
	static string Text(string path) => Get<Text>(path).text;

	/// <summary>
	/// Passing true includes inactive Text children, so lines are counted even while the chat panel
	/// is closed.
	/// </summary>
	static Text[] Lines => Find("ChatContent").GetComponentsInChildren<Text>(true);

	[Fact]
	public void ChatShowsTimeAndSenderCountsUnreadAndDropsOldLines()
	{
		StartGame();
		// The second SendButton click adds no line because the input is already empty after the
		// first send, which is why exactly one line remains.
		Run("click ChatButton", "type ChatInput Ahoy", "click SendButton", "click SendButton");
		Assert.Single(Lines);
		Assert.Matches(@"\[\d\d:\d\d:\d\d\].*Sailor:.*Ahoy", Lines[0].text);
		Assert.Equal("", Get<InputField>("ChatInput").text);
		Run("click ChatCloseButton");
		Assert.Contains(">1<", Text("MsgCountText"));
		for (int i = 2; i <= 51; i++)
			Run("click ChatButton", "type ChatInput line" + i, "click SendButton", "click ChatCloseButton");
		Assert.Equal(50, Lines.Length);
		Assert.Contains("line2", Lines[0].text);
		Run("click ChatButton");
		Assert.Contains(">0<", Text("MsgCountText"));
	}

	[Fact]
	public void HostGrantsAndTakesRightsAndRemovesAPlayer()
	{
		StartGame();
		Run("player+ Bob", "player+ Ann", "click SettingsButton", "click AdminButton");
		Assert.Equal(new[] { "Bob", "Ann" }, Find("PlayerListContainer").GetComponentsInChildren<Text>().Select(t => t.text));
		PhotonPlayer bob = PhotonNetwork.otherPlayers[0];
		// The first other player gets build right; DestroyRight is clicked twice, so it toggles on
		// and back off, shown as green and red.
		Run("click BuildRight", "click DestroyRight", "click DestroyRight");
		Assert.True((bool)bob.CustomProperties["CanBuild"]);
		Assert.False((bool)bob.CustomProperties["CanDestroy"]);
		Assert.Equal(Color.green, Get<Image>("BuildRight").color);
		Assert.Equal(Color.red, Get<Image>("DestroyRight").color);
		Run("click Remove");
		Assert.Equal(new[] { "Ann" }, PhotonNetwork.otherPlayers.Select(p => p.NickName));
		Assert.Equal("Ann", Text("PlayerListItem/Name"));
		Run("click AdminCloseButton", "click SettingsButton", "click AdminButton");
		Assert.Single(Find("PlayerListContainer").GetComponentsInChildren<Text>());
	}

	[Fact]
	public void GuestHasNoAdminPanel()
	{
		Register();
		LogIn();
		Run("room+ Host", "type RoomName Host", "click Join", "click SettingsButton");
		Assert.False(Find("AdminButton").activeSelf);
	}

	[Fact]
	public void PanelsOpenAndClose()
	{
		StartGame();
		foreach (string p in new[] { "Inventory", "Crafting", "Reward", "Chat", "Settings" })
		{
			string panel = p + "Panel";
			Run("click " + p + "Button");
			Assert.True(Find(panel).activeSelf);
			// The crafting panel's close button is named CraftCloseButton, not
			// CraftingCloseButton; the 0.6 wait lets the close run before the panel is checked.
			Run("click " + (p == "Crafting" ? "Craft" : p) + "CloseButton", "wait 0.6");
			Assert.False(Find(panel).activeSelf);
			Assert.True(Find("ButtonPanel").activeSelf);
		}
	}
}
