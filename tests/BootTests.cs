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
		string userId = UserData.userId;
		Assert.False(string.IsNullOrEmpty(userId));
		Assert.NotNull(NwManager.Instance.GetCmd<NwLogin>());
		Assert.NotNull(NetDataManager.Instance);

		Restart();
		Assert.Equal(userId, UserData.userId);
	}
}
