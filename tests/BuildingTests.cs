/*
 * Checks building on the raft end to end: a part taken into the bag gives a preview under Raft
 * whose material name shows whether it can be placed, BuildButton places it, and the result is
 * read back from the saved map. The tests act only through Run command strings and read state
 * through Find, Get and Bag. The waits between commands give timed game logic a chance to run
 * before each assertion.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingTests : Harness
{
	/// <summary>
	/// Loads the map stored under the key the room holds in its map custom property, so assertions
	/// check what was saved and not only the scene.
	/// </summary>
	static Data Map() => FirebaseManager.instance.LoadMap(PhotonNetwork.room.CustomProperties["map"].ToString());

	static string Colour(string preview) => Find(preview).GetComponentInChildren<Renderer>().material.name;

	/// <summary>Gives the part, moves it from the quick bar into the bag and uses it from its tooltip.</summary>
	static void Select(string part, int count = 2)
	{
		Bag.TakeItem(part, count);
		Run("click InventoryButton", "drag QuickBar/Slot1/Item Slot5", "click Slot5/Item", "click UseButton", "click InventoryCloseButton", "wait 1");
	}

	[Fact]
	public void BuildAFloorThenTakeItApartWithTheCrowbar()
	{
		StartGame();
		Select("Floor", 1);
		Bag.TakeItem("Crowbar", 1);
		Assert.Equal("hammer1", Get<Image>("BuildButton").sprite.name);
		Assert.True(Find("Hammer1_M").activeSelf);
		Transform preview = Find("Raft/Floor#3").transform;
		Assert.Equal(new Vector3(0, 0, 4), preview.localPosition);
		// The preview is red at first and turns green only after it touches the Sea trigger, so
		// whether it can be placed depends on what the preview overlaps.
		Assert.Equal("PreviewRed", Colour("Raft/Floor#3"));
		Run("trigger Raft/Floor#3 Sea", "click RotateButton", "wait 0.1");
		Assert.Equal("PreviewGreen", Colour("Raft/Floor#3"));
		Assert.Equal(90, preview.localEulerAngles.y, 3);

		Run("click BuildButton", "wait 0.5");
		Assert.Equal(0, Bag.GetItemCount("Floor"));
		Assert.False(Find("BuildButtons").activeSelf);
		Assert.Empty(Object.FindObjectsOfType<PreviewObject>());
		Assert.NotNull(Find("Raft/Floor#3").GetComponent<CraftedItem>());
		Assert.Contains(Map().builds, i => i.name == "Floor" && i.position[2] == 4 && i.rotation[1] == 90);

		// Using the crowbar on the built floor leaves two crafted parts and two saved builds, the
		// count a new raft starts with, and gives Wood and Rope back to the bag.
		Run("click QuickBar/Slot1/Item", "click ActionButton", "wait 0.1");
		Assert.Equal(2, Object.FindObjectsOfType<CraftedItem>().Length);
		Assert.Equal(2, Map().builds.Count);
		Assert.Equal(2, Bag.GetItemCount("Wood"));
		Assert.Equal(1, Bag.GetItemCount("Rope"));
		Assert.Equal(98, Get<Item>("QuickBar/Slot1/Item").ItemDeterioration);
	}

	[Fact]
	public void OnlyTheHostOrAGrantedPlayerBuilds()
	{
		Register();
		LogIn();
		Run("room+ Host", "type RoomName Host", "click Join");
		Select("Floor");
		Run("trigger Raft/Floor Sea", "wait 0.1", "click BuildButton");
		Assert.Equal(2, Bag.GetItemCount("Floor"));
		// Without the CanBuild player property the first build click spends nothing; setting it on
		// the local player is enough for the next click to use one Floor.
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "CanBuild", true } });
		Run("click BuildButton");
		Assert.Equal(1, Bag.GetItemCount("Floor"));
	}

	[Fact]
	public void AWallSnapsToTheGridAndNeedsAPartUnderItAndNothingInIt()
	{
		StartGame();
		Select("Wall");
		Transform preview = Find("Raft/Wall").transform;
		// A wall preview starts at z 5 and cannot be built until its Check child touches a Floor;
		// overlapping another floor then turns it red again.
		Assert.Equal(new Vector3(0, 0, 5), preview.localPosition);
		Run("click BuildButton");
		Assert.Equal(2, Bag.GetItemCount("Wall"));
		Run("trigger Raft/Wall/Check Floor", "wait 0.1");
		Assert.Equal("PreviewGreen", Colour("Raft/Wall"));
		Run("trigger Raft/Wall Floor#2", "wait 0.1");
		Assert.Equal("PreviewRed", Colour("Raft/Wall"));
		Run("click RotateButton", "wait 0.1");
		// Rotating the wall also moves it, here from (0, 0, 5) to (1, 0, 4), rather than turning
		// it in place.
		Assert.Equal(new Vector3(1, 0, 4), preview.localPosition);
	}
}
