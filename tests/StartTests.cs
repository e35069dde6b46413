using Xunit;

public class StartTests : Harness
{
	[Fact]
	public void ReadmeSessionPicksUpABarrel()
	{
		StartGame();
		Run("wait 1", "trigger Player Barrel");
		Assert.Equal(2, Bag.GetItemCount("Wood"));
		Assert.Contains("Wood +2", MessageArray.message);
	}
}
