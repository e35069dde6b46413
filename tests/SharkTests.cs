/*
 * Drives the shark through Harness's scripted commands: Run feeds steps such as wait, collide,
 * trigger and click, and Get and Find look objects up by name or path. The tests follow the shark
 * as it roams, closes on a swimmer, bites the player and raft parts, and is wounded by weapons and
 * spike defences until it dies, drops meat and returns at full health.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SharkTests : Harness
{
	/// <summary>
	/// Looked up again on every access, so it still resolves to the object named "Shark" after a
	/// death and return.
	/// </summary>
	static SharkController Shark => Get<SharkController>("Shark");

	[Fact]
	public void TheSharkRoamsHuntsASwimmerDiesFromWeaponsAndComesBack()
	{
		StartGame();
		Run("wait 1");
		// After one second the shark is no longer at (20, -2, 20), which shows it moves on its
		// own.
		Assert.NotEqual(new Vector3(20, -2, 20), Shark.transform.position);
		Run("collide Player Sea", "wait 40");
		// The player enters the sea, and within 40 seconds the shark has closed to less than 3
		// units.
		Assert.True(Vector3.Distance(Shark.transform.position, Find("Player").transform.position) < 3);
		float health = Stats.Health;
		Run("trigger Shark/Head Player");
		Assert.Equal(health - 0.025f, Stats.Health, 3);

		Bag.TakeItem("Spear1", 1);
		Bag.TakeItem("Gun", 1);
		Run("click QuickBar/Slot1/Item", "click ActionButton", "click QuickBar/Slot2/Item", "click ActionButton");
		// One use each of the spear and the gun leaves SharkHealth at 90.
		Assert.Equal(90, Shark.SharkHealth);
		Bag.TakeItem("Bullets", 3);
		// Three shots spend all three bullets, and the 13-second wait covers the death and the
		// return.
		Run("click ActionButton 3", "wait 13");
		Assert.Equal(0, Bag.GetItemCount("Bullets"));
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "SharkMeat(Clone)");
		Assert.Equal(100, Shark.SharkHealth);
	}

	[Fact]
	public void FiveBitesEndAnAttackAndAPartPastItsHealthIsRemoved()
	{
		StationTests.StartOn(StationTests.Part("Floor", 2), StationTests.Part("Floor", 4, hits: 95));
		CraftedItem floor = Get<CraftedItem>("Floor"), worn = Get<CraftedItem>("Floor#2");
		Run("trigger Shark/Head Floor", "wait 250");
		Assert.Equal(0, floor.SomeIntValue);
		Run("trigger Shark/Head Floor", "trigger Shark/Head Floor", "trigger Shark/Head Floor", "trigger Shark/Head Floor#2");
		Assert.True(SharkController.isAttack);
		// Only five bites count: Floor got four of them (4 × 5 = 20) and Floor#2 one (95 + 5 =
		// 100), so these last two add nothing.
		Run("trigger Shark/Head Floor", "trigger Shark/Head Floor");
		Assert.False(SharkController.isAttack || SharkController.canAttack);
		Assert.Equal(20, floor.SomeIntValue);
		Assert.Equal(100, worn.SomeIntValue);
		// After the cooldown one more bite takes Floor#2 past 100; the short wait lets Unity
		// finish destroying it, which the overloaded == null check then sees.
		Run("wait 250", "trigger Shark/Head Floor#2", "wait 0.1");
		Assert.True(worn == null);
		// The saved map now holds only the one floor that is left.
		Assert.Single(FirebaseManager.instance.LoadMap(FirebaseManager.instance.AuthId).builds);
	}

	[Fact]
	public void DefencesWoundTheSharkUntilItDies()
	{
		StationTests.StartOn(StationTests.Part("Spikes", 4));
		Run("trigger Shark Spikes");
		// One spike contact takes 0.5 health and marks the shark as an obstacle.
		Assert.Equal(99.5f, Shark.SharkHealth);
		Assert.True(Shark.IsObstacle);
		// Together with the first contact this makes 200 × 0.5 = 100 damage; 13 seconds cover the
		// death and the return.
		Run(Enumerable.Repeat("trigger Shark Spikes", 199).Append("wait 13").ToArray());
		Assert.NotNull(Find("SharkMeat"));
		Assert.Equal(100, Shark.SharkHealth);
	}

	/// <summary>The death clip ends long before the shark comes back: one death drops one meat.</summary>
	[Fact]
	public void OneDeathDropsOneMeat()
	{
		StationTests.StartOn(StationTests.Part("Spikes", 4));
		// The 25-second wait runs well past the return, so a second meat would show up here if a
		// death dropped more than one.
		Run(Enumerable.Repeat("trigger Shark Spikes", 200).Append("wait 25").ToArray());
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "SharkMeat(Clone)");
	}
}
