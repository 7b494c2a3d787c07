using UnityEngine;
using System.Collections;

/// <summary>
/// The item window of the challenge screen. Slots 0-3 sell the four items, slot 4 refills the
/// play tickets when none is left. Items priced in GP are bought here; items priced in coins go
/// through the server, which holds the coins. A purchase is reported back to the owner
/// (_setItem for an item slot, setCoin for the new balance).
/// </summary>
public class ChallengeItemManager : MonoBehaviour
{
	public GameMainProcessBase owner;
	public SpriteText itemText;
	public UIButton btnYes;
	public UIButton btnNo;

	private int _slot;
	private ItemMaster _itemMaster;

	public void setItemIcon(int slot)
	{
		_slot = slot;
		_itemMaster = DataBase.GetMasterData(DataBase.MasterNames.ITEM, slot) as ItemMaster;
		gameObject.SetActive(true);

		string price = _itemMaster.is_monetize == 0 ? _itemMaster.price + "GP" : _itemMaster.price + "硬币";
		itemText.Text = _itemMaster.itemName + "\n" + _itemMaster.text + "\n" + price;

		btnYes.SetValueChangedDelegate(obj => _pushBtnYes());
		btnNo.SetValueChangedDelegate(obj => _close());
	}

	private void _pushBtnYes()
	{
		Param.Items item = (Param.Items)_slot;
		if(!ItemManager.IsCheckItemPrice(item))
		{
			itemText.Text = _itemMaster.is_monetize == 0 ? "GP不足" : "硬币不足";
			return;
		}
		if((item == Param.Items.BOMB || item == Param.Items.BOMB5) && ItemManager.IsOverNumBomb(item))
		{
			itemText.Text = "炸弹已达上限";
			return;
		}

		if(_itemMaster.is_monetize == 0)
		{
			UserData.gp -= _itemMaster.price;
			ItemManager.AddExchangeItemNum(_slot, _itemMaster.effect_value, (int)_itemMaster.effect_value);
			UserData.Save();
			_bought();
		}
		else
		{
			StartCoroutine(_buyWithCoin(item));
		}
	}

	private IEnumerator _buyWithCoin(Param.Items item)
	{
		yield return StartCoroutine(NetDataManager.Instance.UpdateUseItem(item));
		if(NwBase.IsSuccess) _bought();
	}

	private void _bought()
	{
		owner.setCoin();
		if(_slot < (int)Param.Items.HEART) owner._setItem(_slot);
		_close();
	}

	private void _close()
	{
		gameObject.SetActive(false);
	}
}
