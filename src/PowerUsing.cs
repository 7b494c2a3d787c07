/*
 * Fills a confirmation dialog for spending currency on a unit: ShowPowerUsing prices a power-up in
 * GP, and ShowExchange prices a unit exchange in tickets. Each Show call spawns a character icon
 * and text sprites under ParticularsObject and picks the visible buttons from the user's balance
 * and the lock state. It also stores the target, cost and index that the confirm handlers read
 * later. Confirming deducts the cost, calls _powerUpSucess or _exchangeSuccess on the target
 * through SendMessage, and destroys ParticularsObject along with the spawned sprites; the return
 * buttons only destroy it.
 */
using UnityEngine;

[System.Serializable]
public class PowerUsing : MonoBehaviour {
	public GameObject	ParticularsObject;
	
	public UIButton	BtnPowerUp;
	public UIButton	BtnNo;
	public UIButton	BtnYes;
	public UIButton	BtnExchangeNo;
	public UIButton	BtnReturn;
	public UIButton	BtnBcak;
	
	public SpriteText	UnitText;
	public GameObject	Button;
	public GameObject ButtonBack;
	public GameObject BtnExchange;
	
	public PackedSpriteManager	UnitChara_;
	public PackedSpriteManager	UnitCharaLine_;
	private bool	isPowerUpUsing;
	private int	_powerUpUnitId;
	private GameObject	_targetObject;
	
	private SpriteText PowerupText;
	private SpriteText HoldText;
	private SpriteText ExchangeText;
	private SpriteText CostText;

	private MonsterMaster _monsterMaster;
	private int _exchangeIndex;
	private AnimeManager _anim;
	
	/// <summary>
	/// Unit ids in display order for Param.UnitId. Every selectIndex is used as an index into this
	/// array.
	/// </summary>
	private int[] OrderUnit;
	
	private int PowerUpScore;
	
	
	public void Start()
	{
		_anim = AnimeManager.GetInstance();
		_setButton();
	}

	private void powerUsing()
	{	
		BtnExchange.SetActive(false);
		
		// Uses the same test as CreateText, so the message and the buttons agree. For example, gp
		// 1000 against a cost of 1200 hides the confirm Button and shows only the back button.
		bool isPowerUp = UserData.gp >= PowerUpScore;
		BtnBcak.gameObject.SetActive(!isPowerUp);
		Button.SetActive(isPowerUp);
	}

	private void exchange(int selectIndex, bool isLock)
	{
		_monsterMaster = (MonsterMaster)DataBase.GetMasterData(DataBase.MasterNames.MONSTER, OrderUnit[selectIndex]);
		
		Button.SetActive(false);
		// A locked unit offers only the back button. An unlocked one offers the exchange button
		// unless tickets fall short; for example, 2 tickets against a price of 3 switches it back
		// to the back button only.
		BtnBcak.gameObject.SetActive(isLock);
		BtnExchange.SetActive(!isLock);
		if (UserData.perfectTicketNum < _monsterMaster.ticket_price){ 
			BtnBcak.gameObject.SetActive(true);
			BtnExchange.SetActive(false);
		}
	}
	
	private void _setButton()
	{
		BtnReturn.SetValueChangedDelegate(delegate { _pushBtnReturn(); });
		BtnNo.SetValueChangedDelegate(delegate { _pushBtnReturn(); });
		BtnExchangeNo.SetValueChangedDelegate(delegate { _pushBtnReturn(); });
		BtnBcak.SetValueChangedDelegate(delegate { _pushBtnReturn(); });
	}
	
	public void ShowExchange(int selectIndex, bool isLock, GameObject target)
	{
		// OrderUnit is refreshed first because the icon, text and button steps below all index it
		// by selectIndex, which must lie within the array.
		OrderUnit = UserData.GetOrderUnit(Param.UnitId);
		
		_targetObject = target;
		
		CreateExchangeChara(selectIndex);
		CreateExchangeText(selectIndex, isLock);
		
		exchange(selectIndex, isLock);
		// The index is kept so Tictketcost can look the price up again when Yes is pressed.
		BtnYes.SetValueChangedDelegate(delegate { _pushBtnYes(); });
		_exchangeIndex = selectIndex;

	}
	
	// 強化の画面を出すときに使います。
	public void ShowPowerUsing(int unitId, GameObject target)
	{
		_targetObject = target;
		
		// 強化するのに必要な金額とか
		MonsterData monster = DataBase.GetMonsterData(unitId);
		// The cost depends on the unit's grade level and is kept for powerUsing, CreateText and
		// Coincost.
		PowerUpScore = UserData.GetPowerUpScore(unitId, monster.gradeLevel);

		powerUsing();
		
		CreateChara(unitId);
		CreateText(unitId);
		
		_powerUpUnitId	= unitId;
		
		BtnPowerUp.SetValueChangedDelegate(delegate { _pushBtnPowerUp(); });
	}
	
	private void _pushBtnPowerUp()
	{
		SoundManager.GetInstance().playSe(SoundManager.SE_ID.KYOKA);
		Coincost();
		Destroy(ParticularsObject);
	}
	
	private void _pushBtnYes()
	{
		SoundManager.GetInstance().playSe(SoundManager.SE_ID.KYOKA);
		Tictketcost();
		Destroy(ParticularsObject);
	}
	
	// テキストデータを作る
	private void CreateText(int unitId)
	{		
		// 確認テキスト
		PowerupText = (SpriteText)Instantiate(UnitText);
		PowerupText.color = Color.black;
		PowerupText.SetCharacterSize(39);
		// Parenting under ParticularsObject means destroying the dialog removes this text too; the
		// icons and other texts are parented the same way.
		PowerupText.transform.parent = ParticularsObject.transform;
		if (UserData.gp >= PowerUpScore) {
			PowerupText.Text = "确认提升这个组合吗？\0\0\0\0\0\0\0\0";
			PowerupText.transform.localPosition = new Vector3(493,-310,-30);
		}else {
			PowerupText.Text = "GP不足\0\0\0\0\0";
			PowerupText.transform.localPosition = new Vector3(490,-310,-30);
		}
		
		// 所持GPテキスト
		HoldText = (SpriteText)Instantiate(UnitText);
		HoldText.color = Color.black;
		HoldText.SetCharacterSize(45);
		HoldText.transform.parent = ParticularsObject.transform;
		HoldText.Text = "所持GP:" + CommaDelimited(UserData.gp);
		HoldText.transform.localPosition = new Vector3(471,-438,-30);

		// 必要GPテキスト
		CostText = (SpriteText)Instantiate(UnitText);
		CostText.color = Color.black;
		CostText.SetCharacterSize(45);
		CostText.transform.parent = ParticularsObject.transform;
		CostText.Text = "必要GP:" + CommaDelimited(PowerUpScore);
		CostText.transform.localPosition = new Vector3(471,-400,-30);
		
	}
	// アイコン画像
	private void CreateChara(int unitId)
	{
		// きゃら
		PackedSpriteManager chara = null;
		chara = (PackedSpriteManager)Instantiate(UnitCharaLine_,Vector3.zero,Quaternion.identity);
		chara.name = string.Format("CharaIcon_{0}",unitId);
		chara.transform.parent = ParticularsObject.transform;
		chara.transform.localPosition = new Vector3(480,-182,-250);
		chara.gameObject.layer = this.gameObject.layer;
		chara.SetAnim(0, unitId);
		
	}
	// アイコン画像
	private void CreateExchangeChara(int selectIndex)
	{
		// きゃら
		PackedSpriteManager chara = null;
		chara = (PackedSpriteManager)Instantiate(UnitCharaLine_,Vector3.zero,Quaternion.identity);
		chara.name = string.Format("CharaIcon_{0}",selectIndex);
		chara.transform.parent = ParticularsObject.transform;
		chara.transform.localPosition = new Vector3(480,-182,-250);
		chara.gameObject.layer = this.gameObject.layer;
		chara.SetAnim(0, OrderUnit[selectIndex]);
		
	}
	
	// マスターから情報を収得
	private int GetStageRealCount(int stageMainId, int stageSubId)
	{
		// Sub-stage keys are main*100+sub, so main 3 with sub 12 gives 312. A sub id of 100 or
		// more would fall into the next main id's range.
		StageSubMaster master = (StageSubMaster)DataBase.GetMasterData(DataBase.MasterNames.STAGE_SUB ,(stageMainId*100)+stageSubId);
		return	master.realStageCount;
	}
	
	// テキストデータを作る(モンスター解禁時)
	private void CreateExchangeText(int selectIndex, bool isLock)
	{		
		_monsterMaster = (MonsterMaster)DataBase.GetMasterData(DataBase.MasterNames.MONSTER, OrderUnit[selectIndex]);
		
		UnLockMaster unLock = (UnLockMaster)DataBase.GetMasterData(DataBase.MasterNames.MONSTER_UNLOCK, OrderUnit[selectIndex]);
		// The stage count is looked up on every call, although only the locked text displays it.
		int Realstagecount = GetStageRealCount(unLock.stageMainId, unLock.stageSubId);
				
		// 確認テキスト
		ExchangeText = (SpriteText)Instantiate(UnitText);
		ExchangeText.color = Color.black;
		ExchangeText.SetCharacterSize(39);
		ExchangeText.transform.parent = ParticularsObject.transform;
		
		// A locked unit always gets the stage-clear text, even when tickets are short. Only
		// unlocked units compare tickets with the price.
		if (isLock == false){ 
			if (UserData.perfectTicketNum < _monsterMaster.ticket_price) {
				ExchangeText.Text = "票券不足\0\0\0\0\0\0\0\0";
				ExchangeText.transform.localPosition = new Vector3(479,-310,-30);
			}else {
				ExchangeText.Text = "确认是这个组合吗？\0\0\0\0";
				ExchangeText.transform.localPosition = new Vector3(477,-310,-30);
			}
		} else {
			ExchangeText.Text = "此类组合在通关关卡\0\0"+ Realstagecount +"后可以进行\n交换\0\0\0\0\0\0\0";
			ExchangeText.transform.localPosition = new Vector3(495,-311,-30);
		}
		
		// 所持票券テキスト
		HoldText = (SpriteText)Instantiate(UnitText);
		HoldText.color = Color.black;
		HoldText.SetCharacterSize(45);
		HoldText.transform.parent = ParticularsObject.transform;
		HoldText.Text = "所持票券：\0\0" + UserData.perfectTicketNum + "枚";
		HoldText.transform.localPosition = new Vector3(474,-438,-30);

		// 必要票券テキスト
		CostText = (SpriteText)Instantiate(UnitText);
		CostText.color = Color.black;
		CostText.SetCharacterSize(45);
		CostText.transform.parent = ParticularsObject.transform;
		CostText.Text = "必要票券：\0\0" + _monsterMaster.ticket_price.ToString() + "枚";
		CostText.transform.localPosition = new Vector3(474,-400,-30);
		
	}
	
	// 戻るボタン
	private void _pushBtnReturn()
	{
		// Closing without buying only removes the dialog and changes no balance.
		Destroy(ParticularsObject);
		isPowerUpUsing = false;
	}
	// Gp(コイン)消費
	private void Coincost()
	{
		// GP is deducted and saved before the target's handler runs.
		UserData.gp -= PowerUpScore;
		UserData.Save();
		_targetObject.SendMessage("_powerUpSucess");
	}
	
	// 券消費
	private void Tictketcost()
	{
		// The price is read again from the master using the index saved by ShowExchange.
		_monsterMaster = (MonsterMaster)DataBase.GetMasterData(DataBase.MasterNames.MONSTER, OrderUnit[_exchangeIndex]);
		UserData.perfectTicketNum	-= _monsterMaster.ticket_price;
		_targetObject.SendMessage("_exchangeSuccess");
	}

	private string CommaDelimited(int inValue)
	{
		// Groups thousands with the current culture's separator, and the trailing 0 makes zero
		// print as "0". For example, 1234567 becomes "1,234,567" under an English culture.
		return string.Format("{0:#,0}", inValue);
	}
}
