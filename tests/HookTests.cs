using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HookTests : Harness
{
	static Transform Hook1 => Find("Hook1").transform;

	static float Reach => Vector3.Distance(Hook1.position, Find("Player/Hook").transform.position);

	/// <summary>Selects the hook, holds the action button for a second, releases it and lets the hook fly into the sea.</summary>
	static void Throw()
	{
		Run("click Slot0/Item", "down ActionButton", "wait 1");
		Assert.True(Get<Image>("HookPower").fillAmount > 0.6f);
		Run("up ActionButton", "wait 2.2");
		Assert.Null(Hook1.parent);
		Assert.True(Reach > 8);
		Run("trigger Hook1 Sea", "collide Hook1 Sea");
		Assert.InRange(Hook1.position.y, -0.2f, 0.2f);
	}

	[Fact]
	public void HeldHookReelsInWithTheCatch()
	{
		StartGame();
		Throw();
		PhotonNetwork.Instantiate("Prefabs/Items/Scrap", Hook1.position, Quaternion.identity, 0);
		Run("wait 0.1", "collide Scrap Hook1");
		Assert.Same(Hook1, Find("Scrap").transform.parent);
		Run("wait 2");
		float far = Reach;
		Run("down ActionButton", "wait 2");
		Assert.True(Reach < far - 8);
		Run("wait 5", "collide Hook1 Player", "wait 1", "up ActionButton");
		Assert.Same(Find("Player/Hook").transform, Hook1.parent);
		Run("trigger Player Scrap");
		Assert.Equal(1, Bag.GetItemCount("Scrap"));
		Assert.Contains("Scrap +1", MessageArray.message);
	}

	/// <summary>A quick tap throws, and a hook reeled in from the air keeps none of that flight's speed for the next tap.</summary>
	[Fact]
	public void ATapThrowsAsFarAfterAReelInFromTheAir()
	{
		StartGame();
		Run("click Slot0/Item", "down ActionButton", "wait 0.05", "up ActionButton", "wait 0.5");
		Assert.Null(Hook1.parent);
		float z = Hook1.position.z;
		Assert.True(Hook1.position.y > 0);
		Run("collide Hook1 Player", "down ActionButton", "wait 3", "up ActionButton");
		Assert.Same(Find("Player/Hook").transform, Hook1.parent);
		Run("down ActionButton", "wait 0.05", "up ActionButton", "wait 0.5");
		Assert.Equal(z, Hook1.position.z, 2);
	}

	[Fact]
	public void AutoHookReelsByItselfAndIsKept()
	{
		StartGame();
		Run("click SettingsButton", "click AutoHookButton", "click SettingsCloseButton");
		Assert.Contains("Auto hook on", Get<Text>("MessageText").text);
		Throw();
		Run("wait 2");
		float far = Reach;
		Run("wait 2");
		Assert.True(Reach < far - 5);
		Restart();
		LogIn();
		Run("type RoomName MyRaft", "click Create");
		Assert.True(Float.autoHook);
	}

	[Fact]
	public void RodBitesAfterTwentySecondsAndMissedBiteResets()
	{
		StartGame();
		Bag.TakeItem("Rog", 1);
		Run("click Slot1/Item", "click ActionButton", "wait 19");
		Assert.True(Find("FloatChild_M").activeInHierarchy);
		Assert.False(Find("CatchButton").activeSelf);
		Run("wait 2.5", "click CatchButton");
		Assert.Equal(1, Bag.GetItemCount("Fish"));
		Assert.False(Find("CatchButton").activeSelf);
		Run("click Slot1/Item", "click ActionButton", "wait 25");
		Assert.False(Find("CatchButton").activeSelf);
		Assert.False(Find("FloatChild_M").activeInHierarchy);
		Assert.Same(Find("Float_M").transform, Find("FloatChild_M").transform.parent);
		Assert.Equal(1, Bag.GetItemCount("Fish"));
	}

	/// <summary>Far out at sea, a bite tugs the float where it lies.</summary>
	[Fact]
	public void ABiteFarOutKeepsTheFloatInPlace()
	{
		StartGame();
		Bag.TakeItem("Rog", 1);
		Run("stick 0 1", "wait 16", "stick 0 0", "click Slot1/Item", "click ActionButton", "wait 20");
		Vector3 cast = Find("FloatChild_M").transform.position;
		Run("wait 2");
		Assert.True(Find("CatchButton").activeSelf);
		Assert.Equal(cast.z, Find("FloatChild_M").transform.position.z, 2);
	}

	/// <summary>
	/// A sunk item rises (lift twice its weight at density 500), and welding its voxels down to two
	/// shares the same total lift among fewer points.
	/// </summary>
	[Fact]
	public void SunkFloatRisesWithTheSameLiftWhenWelded()
	{
		StartGame();
		Rigidbody[] bodies = new Rigidbody[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject go = PhotonNetwork.Instantiate("Prefabs/Items/Wood", new Vector3(50 + 5 * i, -5, 50), Quaternion.identity, 0);
			if (i == 1)
				Build.Set(go.GetComponent<Float>(), "voxelsLimit", 2);
			bodies[i] = go.GetComponent<Rigidbody>();
		}
		Engine.Frame();
		bodies[0].velocity = bodies[1].velocity = Vector3.zero;
		Engine.Frame();
		Assert.True(bodies[0].velocity.y > 0.1f);
		Assert.Equal(bodies[0].velocity.y, bodies[1].velocity.y, 4);
		Engine.Advance(3);
		Assert.True(bodies[0].position.y > -2);
	}

	/// <summary>An item that leaves an island floats up again.</summary>
	[Fact]
	public void AnItemOffAnIslandFloatsAgain()
	{
		StartGame();
		new GameObject("Island", typeof(BoxCollider)).tag = "Island";
		PhotonNetwork.Instantiate("Prefabs/Items/Wood", new Vector3(50, -5, 50), Quaternion.identity, 0);
		Run("wait 0.1", "collide Wood Island", "uncollide Wood Island", "wait 3");
		Assert.True(Find("Wood").transform.position.y > -2);
	}
}
