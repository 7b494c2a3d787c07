using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void BootLoadsEveryTableRegistersThePlayerAndFindsItOnTheNextRun()
	{
		Boot();
		for (DataBase.MasterNames t = 0; t < DataBase.MasterNames.MASTER_NUM; t++)
			Assert.True(DataBase.GetMasterNum(t) > 0, t + " is empty");
		// A hex row of a map that the map table lacks is passed over, not a crash of the load.
		DataBase.AddHexData(999, new HexMaster());
		string userId = UserData.userId;
		Assert.False(string.IsNullOrEmpty(userId));
		Assert.NotNull(NwManager.Instance.GetCmd<NwLogin>());
		Assert.NotNull(NetDataManager.Instance);

		Restart();
		Assert.Equal(userId, UserData.userId);
	}
}
