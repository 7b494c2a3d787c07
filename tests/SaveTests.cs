using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void ASecondRunStartsWhereTheFirstLeftOff()
	{
		Boot();
		UserData.gp = 321;
		UserData.Save();
		CommonData decks = new CommonData();
		decks.DeckA = new int[] { 0, -1, -1, -1 };
		decks.Save();

		Restart();
		Assert.Equal(321, UserData.gp);
		Assert.Equal(0, new CommonData().DeckA[0]);
		Assert.NotNull(DataBase.GetMonsterData(0));
		Assert.NotNull(DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, 1));
	}

	[Fact]
	public void AnEditedSaveIsNotLoadedAndANewPlayerStarts()
	{
		Boot();
		string userId = UserData.userId;
		UserData.gp = 321;
		UserData.Save();
		PlayerPrefs.SetString("d_user_0", PlayerPrefs.GetString("d_user_0").Replace("321", "999"));

		Restart();
		Assert.NotEqual(userId, UserData.userId);
		Assert.Equal(0, UserData.gp);
	}
}
