/*
 * Checks whole sessions that start from saved state. Saved writes an inventory and raft for the
 * logged-in user before creating the room, and RestartAndCreate logs in again to load the same
 * account. The tests cover a new raft, saved raft parts and station values, drifting items, saving
 * on leave, movement and jumping, camera modes and sleeping in a hammock.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A session started on what an earlier one saved: the user's inventory and the host's raft.</summary>
public abstract class Saved : Harness
{
	/// <summary>
	/// Uses the item's index in Catalog.Items as its id, so an unknown name gives -1; wear always
	/// starts at 100.
	/// </summary>
	protected static ItemData It(string name, int slot, int count = 1) =>
		new ItemData { item_id = Catalog.Items.FindIndex(p => p.itemName == name), slot_id = slot, item_count = count, item_deterioration = 100 };

	/// <summary>
	/// Parts lie at height 0 with no rotation; f and b fill someFloat and someBool.
	/// </summary>
	protected static Info Part(string name, float x, float z, float f = 0, bool b = false) =>
		new Info { name = name, position = new[] { x, 0, z }, rotation = new float[3], someFloat = f, someBool = b, someStr = "" };

	protected static void Create() => Run("type RoomName MyRaft", "click Create", "wait 0.1");

	/// <summary>Registers and logs in, writes the saved inventory and raft (health as saved: not a first run), creates the room.</summary>
	protected static void Play(InventoryData inv, params Info[] raft)
	{
		Register();
		LogIn();
		string id = FirebaseManager.instance.AuthId;
		PlayerPrefs.SetInt("HP", 1);
		FirebaseManager.instance.SaveInventory(id, inv);
		if (raft.Length > 0)
		{
			Data d = new Data("MyRaft");
			d.builds.AddRange(raft);
			FirebaseManager.instance.SaveMap(id, d);
		}
		Create();
	}

	/// <summary>
	/// Gets the local positions of crafted parts under Raft, inactive ones included, in child
	/// order, so whole layouts can be compared.
	/// </summary>
	protected static Vector3[] Parts() => Find("Raft").GetComponentsInChildren<CraftedItem>(true).Select(c => c.transform.localPosition).ToArray();

	protected void RestartAndCreate()
	{
		Run("quit");
		Restart();
		LogIn();
		Create();
	}
}

public class SessionTests : Saved
{
	/// <summary>
	/// Counts live copies of every name in WorldPrefabs.Drifting.
	/// </summary>
	static int Drifting() => Object.FindObjectsOfType<Transform>().Count(t => WorldPrefabs.Drifting.Any(n => t.name == n + "(Clone)"));

	[Fact]
	public void NewRaftIsMadeAndSavedItemsDriftAndLeavingSavesAndReturnsToTheLobby()
	{
		Register();
		LogIn();
		Run("click Woman", "type RoomName MyRaft", "click Create", "wait 1");
		string id = FirebaseManager.instance.AuthId;
		// A new raft has two floors at (0, 0, 2) and (2, 0, 2), and both are already in the saved
		// map.
		Assert.Equal(new[] { new Vector3(0, 0, 2), new Vector3(2, 0, 2) }, Parts());
		Assert.Equal(2, FirebaseManager.instance.LoadMap(id).builds.Count(b => b.name == "Floor"));
		Assert.True(Find("Player/Woman").activeSelf);
		Assert.False(Find("Player/Man").activeSelf);
		Assert.NotNull(Find("Shark"));
		// One drifting item exists after 1 second and a second one after 25 more.
		Assert.Equal(1, Drifting());
		Run("wait 25");
		Assert.Equal(2, Drifting());
		// Loading the inventory throws until the player leaves; after leaving it holds only the
		// Hook1 entry.
		Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => FirebaseManager.instance.LoadInventory(id));
		Run("click SettingsButton", "click LeaveButton", "wait 1.5");
		Assert.Equal("lobby", Scenes.Current);
		Assert.Equal(Catalog.Items.FindIndex(p => p.itemName == "Hook1"), FirebaseManager.instance.LoadInventory(id).db_items.Single().item_id);
	}

	[Fact]
	public void SavedRaftComesBackWithoutTheRemovedPartAndWithItsStationValues()
	{
		// The crowbar in slot 1 removes the floor at (0, 0, 2); the trap's float goes from 0.5
		// saved to 0.6 after a second, and to 0.7 after a reload and another second, so it keeps
		// rising across sessions.
		Play(new InventoryData { level = 2, positionZ = -1, db_items = { It("Crowbar", 1) } },
			Part("Floor", 0, 2), Part("Floor", 2, 2), Part("FishTrap", 6, 0, 0.5f, true));
		Run("wait 1");
		Assert.Equal(0.6f, Get<CraftedItem>("FishTrap").SomeFloatValue, 3);
		Run("click Slot1/Item", "click ActionButton", "wait 0.5");
		Assert.Equal(new[] { new Vector3(2, 0, 2), new Vector3(6, 0, 0) }, Parts());
		RestartAndCreate();
		Run("wait 1");
		Assert.Equal(new[] { new Vector3(2, 0, 2), new Vector3(6, 0, 0) }, Parts());
		Assert.Equal(0.7f, Get<CraftedItem>("FishTrap").SomeFloatValue, 3);
	}

	[Fact]
	public void ASavedPartThatCannotBeMadeLeavesTheSavedRaftStored()
	{
		// The Tower part is not made, but the stored map must still list both saved parts.
		Play(new InventoryData(), Part("Floor", 4, 4), Part("Tower", 6, 4));
		Assert.Equal(new[] { "Floor", "Tower" }, FirebaseManager.instance.LoadMap(FirebaseManager.instance.AuthId).builds.Select(b => b.name));
	}

	[Fact]
	public void StickWalksSprintsAndSwimsJumpIsOncePer18SecondsAndClimbsOntoAFloor()
	{
		StartGame();
		Run("wait 1");
		Transform p = Find("Player").transform;
		// Pushes the stick for one second and returns the distance moved along z: about 2.5 at
		// half stick, 5 at full and 1.8 when swimming.
		float Step(string stick)
		{
			float z = p.position.z;
			Run("stick " + stick, "wait 1", "stick 0 0");
			return p.position.z - z;
		}
		Assert.InRange(Step("0 0.5"), 2.4f, 2.7f);
		Assert.InRange(Step("0 1"), 4.9f, 5.3f);
		Run("collide Player Sea");
		Assert.InRange(Step("0 1"), 1.7f, 1.9f);
		// The first jump lifts the player; a jump 1.2 after it is refused, and one 1.9 after it is
		// allowed.
		Run("action Jump", "wait 0.2");
		Assert.True(p.position.y > 0.3f);
		Run("wait 1", "collide Player Sea", "action Jump", "wait 0.2");
		Assert.True(p.position.y < 0.05f);
		Run("wait 0.5", "collide Player Sea", "action Jump", "wait 0.2");
		Assert.True(p.position.y > 0.3f);
		// Walking into a Floor while swimming raises the player and makes the body kinematic until
		// the ClimbUp animation event.
		Run("wait 1.5", "collide Player Sea", "stick 0 1", "collide Player Floor", "wait 0.5");
		Assert.True(p.position.y > 0.8f);
		Assert.True(p.GetComponent<Rigidbody>().isKinematic);
		Run("stick 0 0", "event Man ClimbUp");
		Assert.False(p.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void LookingUpTakesTheCameraUnderWaterAndCameraModeIsKeptAcrossRestartsAndDanceCycles()
	{
		StartGame();
		// Holding the pad up for one second turns the camera to the water, where the clear flags
		// become a solid colour.
		Run("pad 0 1", "wait 1", "pad 0");
		Assert.Equal(CameraClearFlags.SolidColor, Get<Camera>("Camera").clearFlags);
		Run("click CameraButton");
		Assert.True(PlayerPrefab.Properties.isAiming);
		Animator man = Get<Animator>("Man");
		// Each DanceButton click moves the work parameter on, to 12 and then 13.
		Run("click DanceButton");
		Assert.Equal(12, man.GetFloat("work"));
		Run("click DanceButton");
		Assert.Equal(13, man.GetFloat("work"));
		// Aiming mode survives the restart, and the next click switches to first person with the
		// camera at HeadMan's position.
		RestartAndCreate();
		Assert.True(PlayerPrefab.Properties.isAiming);
		Run("click CameraButton", "wait 0.1");
		Assert.True(PlayerPrefab.Properties.firstPersonView);
		Assert.Equal(Find("HeadMan").transform.position, Find("Camera").transform.position);
	}

	[Fact]
	public void HammockSleepHidesTheUiAndResumesAfterARestart()
	{
		Play(new InventoryData { sleep = 0.3f }, Part("Floor", 0, 2), Part("Hammock", 4, 0));
		// Sleep rises from 0.3 to 0.5 in 2 seconds, 0.1 a second; after a restart sleeping goes
		// on, reaches 1 within 5 seconds and then the UI comes back.
		Run("trigger Player Hammock", "click ActionButton", "wait 2");
		Assert.Equal(0.5f, Stats.Sleep, 3);
		Assert.True(Find("SleepEffect").activeSelf);
		Assert.False(Find("ButtonPanel").activeSelf);
		RestartAndCreate();
		Assert.True(Find("SleepEffect").activeSelf);
		Assert.False(Find("UsingPanel").activeSelf);
		Run("wait 5");
		Assert.Equal(1, Stats.Sleep);
		Assert.False(Find("SleepEffect").activeSelf);
		Assert.True(Find("UsingPanel").activeSelf);
		Assert.True(Find("ControllerView").activeSelf);
	}
}
