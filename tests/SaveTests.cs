/*
 * Checks what a second run reads back from the first run's save. Saved values and decks return, a
 * new player's units are keyed by their master ids, and keys missing from an older save keep their
 * defaults. A save whose text was edited is not loaded, so a new player starts.
 */
using System.Text.Json.Nodes;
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
	public void ANewPlayersStartingUnitsAreSavedUnderTheirMasterIds()
	{
		Boot();
		// The start's path for a new player, with another first unit.
		DataBase.ResetSaveDatas();
		UserData.Init();
		UserData.partyIndexes = new int[] { 1 };
		UserData.Register();
		// The unit is stored under master id 1, not under its party slot.
		Assert.Equal(1, DataBase.GetMonsterData(1).masterId);

		Restart();
		Assert.Equal(1, DataBase.GetMonsterData(1).masterId);
	}

	[Fact]
	public void ASaveOfAnOlderVersionKeepsTheDefaultsOfTheKeysItLacks()
	{
		Boot();
		JsonObject old = JsonNode.Parse(LocalSaveManager.LoadData(UserData.dataName, 0)).AsObject();
		// Removing two keys gives the saved JSON the shape of an older version's save.
		old.Remove("heartNum");
		old.Remove("items");
		LocalSaveManager.SaveData(UserData.dataName, old.ToJsonString(), 0);

		Restart();
		// The defaults are 5 hearts and five item counts of 0.
		Assert.Equal(5, UserData.heartNum);
		Assert.Equal(new int[] { 0, 0, 0, 0, 0 }, UserData.items);
	}

	[Fact]
	public void AnEditedSaveIsNotLoadedAndANewPlayerStarts()
	{
		Boot();
		string userId = UserData.userId;
		UserData.gp = 321;
		UserData.Save();
		// The stored string is edited to change 321 to 999; the next load rejects it and starts a
		// new player.
		PlayerPrefs.SetString("d_user_0", PlayerPrefs.GetString("d_user_0").Replace("321", "999"));

		Restart();
		Assert.NotEqual(userId, UserData.userId);
		Assert.Equal(0, UserData.gp);
	}
}
