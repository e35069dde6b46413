/*
 * Exercises in-app purchases through FakeStore, where Paying decides whether a purchase goes
 * through, and Printed captures log output. BuyAll makes the same three purchases for both the
 * paid and the unpaid test.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : Harness
{
	[Fact]
	public void RestorePurchasesRunsOnlyOnIOS()
	{
		Run("click GooglePlay");
		// The platform starts out as Android, so the restore request is refused and a failure is
		// logged.
		Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Printed(() => Run("click Restore")));
		Application.platform = RuntimePlatform.IPhonePlayer;
		Assert.Contains("RestorePurchases continuing: True", Printed(() => Run("click Restore")));
	}

	/// <summary>No screen of the game offers it: the test makes the call a store button would.</summary>
	[Fact]
	public void NonConsumablePurchaseIsDelivered()
	{
		FakeStore.Paying = true;
		int delivered = 0;
		// The callback counts deliveries, and exactly one must happen.
		IAPManager.instance.BuyNonConsumable(0, () => delivered++);
		Assert.Equal(1, delivered);
	}

	/// <summary>The paid craft (Axe III from the tooltip), the resource pack and the paid resurrection.</summary>
	static void BuyAll()
	{
		// Axe III is picked from the tools list and bought with the paid craft button.
		Run("click CraftingButton", "click ToolsContainer/CraftItem/Icon#3", "click CraftPaidButton", "click CraftCloseButton", "wait 1");
		Run("click RewardButton", "click BuyResourcesButton", "click RewardCloseButton");
		// Setting health to zero causes death, so the paid resurrection button can be used.
		Stats.Health = 0;
		Run("click PaidResurrectButton");
	}

	[Fact]
	public void PaidPurchasesAreDelivered()
	{
		StartGame();
		FakeStore.Paying = true;
		BuyAll();
		Assert.Equal(1, Bag.GetItemCount("Axe3"));
		Assert.Equal(700, Bag.GetItemCount("Wood"));
		Assert.Equal(999, Bag.GetItemCount("Leaves"));
		Assert.False(Stats.IsDeath);
		Assert.Equal(1f, Stats.Health);
		Assert.Equal(1f, Stats.Thirst);
		Assert.False(Find("DeathPanel").activeSelf);
	}

	[Fact]
	public void UnpaidPurchasesAreRefusedAndDeliverNothing()
	{
		StartGame();
		BuyAll();
		// Without payment the resources-pack animation never starts, so its event can't be raised.
		Assert.Equal("error: Player plays no animation", Commands.Run("event Player AddResourcesPack"));
		Assert.Equal(0, Bag.GetItemCount("Axe3"));
		Assert.Equal(0, Bag.GetItemCount("Wood"));
		Assert.True(Stats.IsDeath);
		Assert.Equal(0f, Stats.Health);
		Assert.True(Find("DeathPanel").activeSelf);
	}
}
