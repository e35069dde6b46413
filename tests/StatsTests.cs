/*
 * Checks survival stats over time, starting each test through Saved's Play with chosen
 * InventoryData and, where given, raft parts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StatsTests : Saved
{
	[Fact]
	public void StatsFallEachIntervalThenHealthFallsBloodShowsAndDeathOpensTheDialog()
	{
		Play(new InventoryData { thirst = 0.1f, hungry = 0.1f, sleep = 0.5f, health = 0.55f });
		Run("wait 10");
		// Each 10-second interval takes 0.05 from thirst, hunger and sleep while health stays the
		// same.
		Assert.Equal(0.05f, Stats.Thirst, 3);
		Assert.Equal(0.05f, Stats.Hungry, 3);
		Assert.Equal(0.45f, Stats.Sleep, 3);
		Assert.Equal(0.55f, Stats.Health, 3);
		Run("wait 20");
		// Once thirst and hunger have hit zero, health falls by 0.1 and the Blood overlay shows at
		// alpha 0.05.
		Assert.Equal(0.45f, Stats.Health, 3);
		Assert.Equal(0.05f, Get<Image>("Blood").color.a, 3);
		Assert.False(Find("DeathPanel").activeSelf);
		Run("wait 100");
		Assert.True(Find("DeathPanel").activeSelf);
		Assert.False(Find("ButtonPanel").activeSelf);
		// At zero health the death dialog opens with its localized header, and ButtonPanel is
		// hidden.
		Assert.Equal(Localization.GetText("DEATHDIALOG"), Get<Text>("DeathHeader").text);
	}

	[Fact]
	public void DefenceReducesLossesNotGainsAndLowHealthRecoversFourTimesAsOften()
	{
		Play(new InventoryData { thirst = 0.9f, hungry = 0.9f, sleep = 0.9f, health = 0.1f, db_items = { It("ManArmor", 26), It("ManPants", 27) } },
			Part("Floor", 0, 2), Part("Spikes", 6, 0));
		// The armor and the pants together give a DefenceValue of 10.
		Assert.Equal(10, Bag.DefenceValue);
		Run("wait 10");
		Assert.Equal(0.32f, Stats.Health, 3);
		Assert.Equal(0.855f, Stats.Thirst, 3);
		Assert.Equal(0.855f, Stats.Hungry, 3);
		Run("wait 2.5");
		// Health rises from 0.32 to 0.54 after only 2.5 seconds: while health is low it recovers
		// every 2.5 seconds instead of every 10.
		Assert.Equal(0.54f, Stats.Health, 3);
		Run("collide Player Spikes");
		// The spike collision takes 0.045 from health.
		Assert.Equal(0.495f, Stats.Health, 3);
	}

	[Fact]
	public void ResurrectionAfterAnAdHalvesStacksAndTheFreeOneLosesThem()
	{
		// Health of 0.04 with no water or food leads to death within the first interval.
		Play(new InventoryData { thirst = 0, hungry = 0, health = 0.04f, db_items = { It("Hook1", 0), It("Wood", 5, 10), It("Scrap", 6, 3) } });
		Run("wait 10");
		Assert.True(Find("DeathPanel").activeSelf);
		Run("click AdResurrectButton");
		Assert.False(Find("DeathPanel").activeSelf);
		Assert.Equal(0.75f, Stats.Health);
		Assert.Equal(0.75f, Stats.Thirst);
		Assert.Equal(5, Bag.GetItemCount("Wood"));
		// Resurrection after an ad restores 0.75 and halves each stack: wood 10 → 5 and scrap 3 →
		// 2 (rounded down).
		Assert.Equal(2, Bag.Scraps);
		Run("wait 320");
		Assert.True(Find("DeathPanel").activeSelf);
		Run("click FreeResurrectButton");
		Assert.Equal(0.5f, Stats.Health);
		Assert.Equal(0.5f, Stats.Sleep);
		// Free resurrection restores 0.5 and clears the stacks, but the hook is kept.
		Assert.Equal(0, Bag.GetItemCount("Wood"));
		Assert.Equal(0, Bag.Scraps);
		Assert.Equal(1, Bag.GetItemCount("Hook1"));
		Assert.True(Find("ButtonPanel").activeSelf);
	}
}
