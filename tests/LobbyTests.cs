/*
 * Checks the lobby: joining a room by name or creating one opens the game scene with the chosen
 * skin. The room keeps its name and, when created, the creator's account id as its map key.
 * Leaving returns to the lobby, and a missing or taken name keeps the player there with a message.
 */
using UnityEngine.UI;
using Xunit;

public class LobbyTests : Harness
{
	[Fact]
	public void SkinAndRoomByNameLeadToTheGameAndLeavingBackToTheLobby()
	{
		Register();
		LogIn();
		Run("room+ Island", "click Woman", "type RoomName Island");
		Assert.Contains("scene game", Run("click Join"));
		Assert.Equal("Island", PhotonNetwork.room.CustomProperties["name"]);
		Assert.Equal(0, PhotonNetwork.player.CustomProperties["Skin"]);
		Assert.True(Find("Player/Woman").activeSelf);
		Assert.False(Find("Player/Man").activeSelf);
		Run("click SettingsButton", "click LeaveButton");
		Assert.Contains("scene lobby", Run("wait 2"));
		Run("click Man", "type RoomName MyRaft");
		Assert.Contains("scene game", Run("click Create"));
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("MyRaft", PhotonNetwork.room.CustomProperties["name"]);
		Assert.Equal(FirebaseManager.instance.AuthId, PhotonNetwork.room.CustomProperties["map"]);
		Assert.True(Find("Player/Man").activeSelf);
	}

	[Fact]
	public void AMissingOrTakenRoomNameLeavesAMessageInTheLobby()
	{
		Register();
		LogIn();
		Run("type RoomName Nowhere", "click Join");
		Assert.Equal("lobby", Scenes.Current);
		Assert.Equal("Game does not exist", Get<Text>("Message").text);
		// The room+ command has already made Island exist, so Create with that name fails as
		// taken.
		Run("room+ Island", "type RoomName Island", "click Create");
		Assert.Equal("lobby", Scenes.Current);
		Assert.Equal("A game with the specified id already exist.", Get<Text>("Message").text);
	}
}
