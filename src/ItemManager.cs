/*
 * Static helpers for item use in the selected stage, backed by UserData and master data. UseItem
 * records which cost and attack items are active for the stage, then clears them unless the stage
 * is that item's tutorial. IsUsedItem and IsItemTutorial answer gameplay checks. LoadStageMaster
 * caches the stage master and reloads it when the selected main id changes. Other helpers check
 * prices, bomb limits and exchanges.
 */
using UnityEngine;

[System.Serializable]
public class ItemManager : MonoBehaviour
{
	static int _oldSelectStageMainId = -1;
	static int _oldSelectStageSubId = -1;

	static ItemMaster	_ItemMaster;
	static StageMaster	_stageMaster;
	static bool[]	_useItemIndexes;

	static int _itemTutorialIndex = -1;

	public static void UseItem()
	{
		LoadStageMaster();

		if (_stageMaster.subMaster == null) { return; }

		// Slots are indexed by the COST and ATTACK enum values; a count above zero marks that item
		// active for this stage.
		_useItemIndexes = new bool[2];
		if (UserData.items[(int)Param.Items.COST] > 0) {
			_useItemIndexes[(int)Param.Items.COST] = true;
		}
		if (UserData.items[(int)Param.Items.ATTACK] > 0) {
			_useItemIndexes[(int)Param.Items.ATTACK] = true;
		}

		// A stage counts as an item tutorial only when tutorial is not "-1" and item_tutorial
		// matches; otherwise the item is used up.
		if (_stageMaster.tutorial == "-1" || _stageMaster.item_tutorial != 1) {
			UserData.items[(int)Param.Items.COST] = 0;
		}
		if (_stageMaster.tutorial == "-1" || _stageMaster.item_tutorial != 2) {
			UserData.items[(int)Param.Items.ATTACK] = 0;
		}

		// セーブ
		UserData.Save();


	}

	/**
	 * 購入時に所持金が足りているかをチェック
	 * @oaram なし
	 * @return なし
	 */
	public static bool IsCheckItemPrice(Param.Items inItemsEum)
	{
		bool result = false;
		
		// itemEumを紐付け
		_ItemMaster = DataBase.GetMasterData(
			DataBase.MasterNames.MASTER_ITEM,
			(int)inItemsEum
			)
			as ItemMaster; 

		// is_monetize 0 is paid from gp and 1 from coin; any other value returns false.
		if (_ItemMaster.is_monetize == 0) {
			if (UserData.gp >= _ItemMaster.price) {
				result = true;
			}
		}
		else if (_ItemMaster.is_monetize == 1) {
			if (UserData.coin >= _ItemMaster.price) {
				result = true;
			}
		}
		
		return result;
	}
	
	/**
	 * 購入した場合に爆弾の所持上限を超えるかチェック
	 * @oaram なし
	 * @return なし
	 */
	public static bool IsOverNumBomb(Param.Items inItemsEum)
	{
		bool result = false;
		int haveBombNum = 0;
		int getNum = 0;
		
		haveBombNum =  UserData.bombNum;
		getNum =  (int)GetItemEffectValue(inItemsEum);

		// True when adding this item's effect value to the held bombs would exceed
		// Param.ITEM_BOMB_MAX.
		if (haveBombNum + getNum > Param.ITEM_BOMB_MAX) {
			result = true;
		}
		return result;
	}

	/**
	 * アイテム使用時に持っているかできるかチェック（フラグ）
	 * @oaram なし
	 * @return なし
	 */
	public static bool HasItem(Param.Items inItemsEum)
	{
		bool result	= false;
		int itemEumInt = (int)inItemsEum;
		if (inItemsEum == Param.Items.COST ||
			inItemsEum == Param.Items.ATTACK) {
			result = UserData.items[itemEumInt] > 0;
		} else if (inItemsEum == Param.Items.BOMB || inItemsEum == Param.Items.BOMB5) {
			if (UserData.bombNum > 0) {
				result = true;
			}
		}
		return result;
	}

	/**
	 * アイテム使用時に持っているかできるかチェック（フラグ）
	 * @oaram なし
	 * @return なし
	 */
	public static bool IsUsedItem(Param.Items inItemsEum)
	{
		// Reads the cached _stageMaster without reloading it, so UseItem or IsItemTutorial must
		// have loaded it first.
		if (_stageMaster.subMaster == null) { return false; }

		// Item tutorial stages always count the taught item as used.
		if (IsItemTutorial(inItemsEum)) { return true; }

		if (_useItemIndexes == null) { return false; }

		bool result	= false;
		int itemEumInt = (int)inItemsEum;
		if (inItemsEum == Param.Items.COST ||
			inItemsEum == Param.Items.ATTACK) {
			result = _useItemIndexes[itemEumInt];
		} else if (inItemsEum == Param.Items.BOMB || inItemsEum == Param.Items.BOMB5) {
			if (UserData.bombNum > 0) {
				result = true;
			}
		}
		return result;
	}

	/**
	 * アイテムの効果値を返す
	 * @oaram なし
	 * @return なし
	 */
	public static float GetItemEffectValue(Param.Items inItemsEum)
	{
		float result = 0;
		
		// itemEumを紐付け
		_ItemMaster = DataBase.GetMasterData(
			DataBase.MasterNames.MASTER_ITEM,
			(int)inItemsEum
			)
			as ItemMaster; 

		result = _ItemMaster.effect_value;

		return result;
	}
	
	/**
	 * 使用した爆弾をマイナスしてreturn
	 * @oaram なし
	 * @return なし
	 */
	public static int GetBombNumAfterUse()
	{
		UserData.bombNum--;
		// At zero or below, the count is clamped to 0 and both bomb item counts are cleared before
		// saving.
		if (UserData.bombNum <= 0) {
			UserData.bombNum = 0;
			UserData.items[(int)Param.Items.BOMB] = 0;
			UserData.items[(int)Param.Items.BOMB5] = 0;
		}

		// セーブ
		UserData.Save();

		return UserData.bombNum;
	}

	/**
	 * アイテムの交換処理
	 * @oaram なし
	 * @return なし
	 */
	public static void AddExchangeItemNum(int inItemType, float inAddValue, int inAddNum)
	{
		if (inItemType == (int)Param.Items.COST || inItemType == (int)Param.Items.ATTACK) {
			// Cost and attack items are set to the value, not added to it; bombs add the count;
			// STUMP sets hearts and restarts the heart timer. Nothing is saved here.
			UserData.items[inItemType] = (int)inAddValue;
		}
		else if (inItemType == (int)Param.Items.BOMB || inItemType == (int)Param.Items.BOMB5) {
			UserData.bombNum += inAddNum;
		}
		else if (inItemType == (int)Param.Items.STUMP) {
			UserData.heartNum = (int)inAddValue;
			UserData.heartTime = UserData.GetCurrentTime();
		}
	}

	public static bool IsItemTutorial(Param.Items inItemsEum) {

		LoadStageMaster();

		if (_stageMaster.subMaster == null) { return false; }

		bool result = false;

		_itemTutorialIndex = _stageMaster.item_tutorial;

		// item_tutorial 1 teaches COST, 2 teaches ATTACK and 3 teaches either bomb item.
		if (_stageMaster.tutorial != "-1") {
			if (_itemTutorialIndex == 1 && inItemsEum == Param.Items.COST)
			{
				result = true;
			}
			else if (_itemTutorialIndex == 2 && inItemsEum == Param.Items.ATTACK)
			{
				result = true;
			}
			else if (_itemTutorialIndex == 3)
			{
				if (inItemsEum == Param.Items.BOMB || inItemsEum == Param.Items.BOMB5)
				{
					result = true;
				}
			}
		}

		return result;
	}

	static void LoadStageMaster()
	{
		// Reloads when the main stage changes or nothing is cached, and re-applies selectSubId
		// whenever the sub id changes.
		if (_stageMaster == null || UserData.selectStageMainId != _oldSelectStageMainId) {

			_stageMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE, UserData.selectStageMainId) as StageMaster;
			_oldSelectStageMainId = UserData.selectStageMainId;
			_stageMaster.selectSubId = UserData.selectStageSubId;
		}

		if (UserData.selectStageSubId != _oldSelectStageSubId) {
			_stageMaster.selectSubId = UserData.selectStageSubId;
			_oldSelectStageSubId = UserData.selectStageSubId;
		}
	}

}//end class ItemManager.cs
