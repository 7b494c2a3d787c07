/*
 * Builds a sideways-scrolling list of unit cards whose units can be bought with tickets, and keeps
 * the centered card selected. Start loads the unit order, wires the exchange button and runs
 * InstantiateItemPic, which builds one card per entry of OrderUnit after index 0, with a gray or
 * colored image, attack stars, level or sold-out marks, name and ticket price. Each frame after
 * Start, ChangePicPosScale enlarges the card inside a fixed screen-x band, stores it in
 * _selectIndex, moves the dot marker and refreshes the description. _pushExchange opens a
 * PowerUsing dialog for that unit, and _exchangeSuccess marks it sold out and adds it to the user.
 * _monsterMaster is shared scratch state that several methods reload before reading.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable()]
public class ExchangeScrollList : MonoBehaviour{

	public GameObject ItemContainer_;
	AnimeManager _anim;
	public PowerUsing PowerUsing;
	/// <summary>
	/// Card containers. Slot k holds the card for OrderUnit[k + 1], so slot 0 is the card for
	/// OrderUnit[1]. The array has 8 slots.
	/// </summary>
	GameObject[] _listItemContainer;
	public GameObject NumDot_;
	public UIScrollList uiItemScrollList_;
	public UIButton btnExchange;
	public PackedSprite UnitNumCurrent_;
	public PackedSprite UnitNumDot_;
	public PackedSprite UnitBase_;
	public PackedSprite UnitChara_;
	public PackedSprite UnitCharaGray_;
	public PackedSprite UnitNameBallon_;
	public PackedSprite UnitTictketbase_;
	public PackedSprite UnitIconAttack_;
	public PackedSprite UnitIconAttackSmall_;
	public PackedSprite UnitLv_;
	public PackedSprite UnitLevelNum_;
	public PackedSprite UnitSoldout_;
	public PackedSprite UnitGp_;
	public SpriteText UnitText;
	public SpriteText UText;
	PackedSpriteManager UnitNumCurrent;
	/// <summary>
	/// World x of the first card at the last layout pass. ChangePicPosScale compares against it to
	/// skip frames in which the list has not moved.
	/// </summary>
	float _oldPosX;
	SpriteText TicketText;
	/// <summary>
	/// The default is replaced in Start by the length of Param.UnitId. Loops run i from 1 to
	/// _UnitCount - 1.
	/// </summary>
	int _UnitCount = 5;
	SpriteText ExplainTextTop;
	SpriteText ExplainTextDown;
	/// <summary>
	/// Set only at the end of Start, so Update does no layout before the text objects exist.
	/// </summary>
	bool _isStartFinish;
	int _levelMax = 10;
	/// <summary>
	/// Index into OrderUnit of the centered card. It starts at 0, so the first UintText call
	/// describes OrderUnit[0] until a card is centered.
	/// </summary>
	int _selectIndex;
	MonsterData _monsterdata;
	/// <summary>
	/// Reassigned by InstantiateItemPic, _createText and UintText. Each reader depends on the most
	/// recent load being for the unit it handles.
	/// </summary>
	MonsterMaster _monsterMaster;
	UnitMaster _unitMaster;
	int[] OrderUnit;

	void  Start ()
	{
		// Both description lines are clones of UText, so they must exist before the coroutine
		// below calls ChangePicPosScale, which calls UintText.
		ExplainTextTop = (SpriteText)Instantiate(UText);
		ExplainTextDown = (SpriteText)Instantiate(UText);
		_anim = AnimeManager.GetInstance();
		_UnitCount = Param.UnitId.Length;
		OrderUnit = UserData.GetOrderUnit(Param.UnitId);
		btnExchange.SetValueChangedDelegate(delegate { _pushExchange(); });
		// StartCoroutine runs InstantiateItemPic at once up to its first yield. All cards are
		// therefore built before _createText and UintText run. The z reset and the _oldPosX setup
		// come 0.05 s later.
		StartCoroutine(InstantiateItemPic());
		_createText();
		UintText();
		_isStartFinish = true;
	}
	
	void  Update (){
				// ChangePicPosScale indexes _listItemContainer[0], so it must not run before the
				// cards exist.
				if (_isStartFinish) {
						ChangePicPosScale ();
				}
		}
	
	 int  GetStageRealCount ( int stageMainId ,  int stageSubId  ){
	// The lookup key packs the two ids as main * 100 + sub. For example, main 3 and sub 5 gives
	// key 305. The method returns that stage's realStageCount.
	StageSubMaster stageSub = (StageSubMaster)DataBase.GetMasterData(DataBase.MasterNames.STAGE_SUB, stageMainId * 100 + stageSubId);
	return stageSub.realStageCount;
	}

	 StageData getStageData ( int mainStage  ){
		// Returns the saved progress for one main stage. InstantiateItemPic and _pushExchange read
		// its openSubId.
		return (StageData)DataBase.GetSaveData(DataBase.SaveNames.STAGE, mainStage);
	}

		
		IEnumerator InstantiateItemPic(){
				//中央オブジェクトを作成
				_listItemContainer = new GameObject[8];
				
				//UnitNumCurrentを表示
				UnitNumCurrent = (PackedSpriteManager)Instantiate(UnitNumCurrent_, Vector3.zero, Quaternion.identity);
				UnitNumCurrent.name = "UnitNumCurrent";
				UnitNumCurrent.transform.parent = NumDot_.transform;
				UnitNumCurrent.transform.localPosition = new Vector3(-107,275,-5);
				UnitNumCurrent.gameObject.layer = gameObject.layer;
//以下図鑑開放用
				int StageOpen = GetStageRealCount (UserData.openMainStage, getStageData (UserData.openMainStage).openSubId);
				// A unit already in the party counts as owned. Otherwise isLock stays true only
				// while its unlock stage lies beyond the furthest opened stage.
				for (int i=1; i<_UnitCount; i++) {
						//表示できるキャラクターかどうか
						bool IsEncountered = false;
						bool isLock = true;
		
						//パーティに入っているキャラクターならIsEncounteredをtrueに
						for (int j=0; j<UserData.partyIndexes.Length; j++) {
								// Compares unit ids in OrderUnit with the entries of
								// UserData.partyIndexes.
								if (OrderUnit[i] == UserData.partyIndexes[j]) {
										IsEncountered = true;
										break;
								}
						}
						
						// Loaded here so that CreatUnitObject and _createText(i, ...) read this
						// unit's master data.
						_monsterMaster = (MonsterMaster)DataBase.GetMasterData (DataBase.MasterNames.MONSTER, OrderUnit[i]);
						 if (IsEncountered == true) {
								isLock = false;
						} else {
								UnLockMaster unlockmaster = (UnLockMaster)DataBase.GetMasterData (DataBase.MasterNames.UNLOCK, OrderUnit[i]);	//指定したキャラのアンロック情報
								int unitopenStage = GetStageRealCount (unlockmaster.stageMainId, unlockmaster.stageSubId);
								if (unitopenStage <= StageOpen) {
										isLock = false;
								} else {
										isLock = true;
								}
						}
						PackedSpriteManager UnitNumDot = (PackedSpriteManager)Instantiate(UnitNumDot_, Vector3.zero, Quaternion.identity);
						UnitNumDot.name = "UnitNumDot_" + i;
						UnitNumDot.transform.parent = NumDot_.transform;
						// Dots sit 35 apart starting at -70 for i = 1. The current marker uses
						// -107 + 35 * i, which puts it 2 units left of dot i.
						UnitNumDot.transform.localPosition = new Vector3( -105 + i * 35,275,-3);
						UnitNumDot.gameObject.layer = gameObject.layer;
			
						// The card for OrderUnit[i] is stored at index i - 1.
						_listItemContainer[i - 1] =  (GameObject)Instantiate(ItemContainer_, Vector3.zero, Quaternion.identity);
						_listItemContainer[i - 1].name = "Container_" + i;
				
						//キャラ画像を作ります
						PackedSpriteManager unitChara = null;
						// When isLock is true, the gray image is used.
						if (isLock == true) {
								unitChara = (PackedSpriteManager)Instantiate (UnitCharaGray_, Vector3.zero, Quaternion.identity);
						} else {
								unitChara = (PackedSpriteManager)Instantiate (UnitChara_, Vector3.zero, Quaternion.identity);
						}
						unitChara.name = "UnitChara_" + i;
						unitChara.transform.parent = _listItemContainer [i - 1].transform;
						unitChara.transform.localPosition = new Vector3 (-110, 30, -25);
						unitChara.gameObject.layer = gameObject.layer;
						unitChara.SetAnim (0, OrderUnit [i]); //indexを渡しております　素材番号とindexが違うため
				
						//ユニットを作る用の容器を作る
						GameObject UnitObject = new GameObject ();
						UnitObject.name = "UnitObject_" + i;
						UnitObject.transform.parent = _listItemContainer [i - 1].transform;
						UnitObject.transform.localPosition = new Vector3 (0, 0, 0);
						UnitObject.gameObject.layer = gameObject.layer;
				
						//UnitObjectにユニット情報を突っ込む
						CreatUnitObject (UnitObject, i, isLock, IsEncountered);
			
						//台座画像を作ります
						PackedSpriteManager nameBallon = (PackedSpriteManager)Instantiate (UnitNameBallon_, Vector3.zero, Quaternion.identity);
						nameBallon.name = "UnitNameBallon_" + i;
						nameBallon.transform.parent = _listItemContainer [i - 1].transform;
						nameBallon.transform.localPosition = new Vector3 (30, 90, -30);
						nameBallon.gameObject.layer = gameObject.layer;
			
						//チケット画像を作ります
						PackedSpriteManager ticketPic = (PackedSpriteManager)Instantiate(UnitTictketbase_, Vector3.zero, Quaternion.identity);
						ticketPic.name = "UnitTictketbase_" + i;
						ticketPic.transform.parent = _listItemContainer[i - 1].transform;
						ticketPic.transform.localPosition = new Vector3(0, -85, -30);
						ticketPic.gameObject.layer = gameObject.layer;
			
						//必要チケットの値を作ります
						_createText(i, isLock);
			
						//コンテナの追加 ここまで済んだらコンテナが作成している最中に当たり判定がまだ出来てないとエラーが出るのでスキャンチルドレンをする
						uiItemScrollList_.AddItem(_listItemContainer[i - 1]);
							
						UIListItemContainer container = (UIListItemContainer)_listItemContainer[i - 1].GetComponent("UIListItemContainer");
						container.ScanChildren();
			}
				
			// At this point _oldPosX is still 0. The layout runs unless the first card sits
			// exactly at world x 0.
			ChangePicPosScale();
			uiItemScrollList_.UpdateCamera();
			yield return new WaitForSeconds (0.05f);

			//スクロールリストの設定を終えたらジオメトリを0に戻してやる
			//アイテム追加が終わってから(Startなどで)切ると0に成りたてでリストの位置計算が狂うため
			Vector3 pos = uiItemScrollList_.gameObject.transform.localPosition;
			pos.z = 0;
			uiItemScrollList_.gameObject.transform.localPosition = pos;

			ChangePicPos();
			// Recording the settled position means Update skips ChangePicPosScale until the list
			// is scrolled.
			_oldPosX = _listItemContainer[0].transform.position.x;
		}
			
//ユニットを表示、非表示にする関数
	public void _exchangeSuccess()
	{
		// Uses the card names given in CreatUnitObject, which end in the OrderUnit index.
		// _selectIndex matches those names because it is set from the same i.
		SetUnitObjectDataExchange(_selectIndex);
		UserData.AddUnit(OrderUnit[_selectIndex]);
		// Refreshes the on-screen count from UserData after the exchange.
		TicketText.Text = CommaDelimited(UserData.perfectTicketNum);
	}
	
	/// <summary>
	/// Changes the card's look to owned: level sprite and number moved to z -1000, sold-out moved
	/// to z -30. This class hides and shows sprites by that depth change instead of destroying
	/// them.
	/// </summary>
	public void SetUnitObjectDataExchange ( int  selectIndex  ){
		//	UnitLv_を探す
		PackedSpriteManager scLv = (PackedSpriteManager)GameObject.Find("UnitLv_" + selectIndex).gameObject.GetComponent("PackedSpriteManager");
		PackedSpriteManager scNum = (PackedSpriteManager)GameObject.Find("UnitNum_" + selectIndex).gameObject.GetComponent("PackedSpriteManager");
		PackedSpriteManager scSoldout = (PackedSpriteManager)GameObject.Find("UnitSoldout_" + selectIndex).gameObject.GetComponent("PackedSpriteManager");
		Vector3 lvPos = scLv.transform.localPosition;
		lvPos.z = -1000;
		scLv.transform.localPosition = lvPos;
		Vector3 numPos = scNum.transform.localPosition;
		numPos.z = -1000;
		scNum.transform.localPosition = numPos;
		Vector3 soldoutPos = scSoldout.transform.localPosition;
		soldoutPos.z = -30;
		scSoldout.transform.localPosition = soldoutPos;
	}
	
	/// <summary>
	/// Builds the base, attack stars and level or sold-out sprites under UnitObject. The star count
	/// comes from _monsterMaster, which must already hold this unit's data.
	/// </summary>
	void CreatUnitObject ( GameObject UnitObject ,  int selectIndex,  bool isLock , bool isExchange){
				//UnityをUnitObjectに突っ込んでく
				PackedSpriteManager UnitBg = (PackedSpriteManager)Instantiate(UnitBase_, Vector3.zero, Quaternion.identity);
				UnitBg.name = string.Format("UnitBase_{0}",selectIndex);
				UnitBg.transform.parent = UnitObject.transform;
				UnitBg.transform.localPosition = Vector3.zero;
				UnitBg.transform.localScale = new Vector3(1,1,1);
				UnitBg.gameObject.layer = gameObject.layer;
				UnitBg.SetAnim(0,0);
				
				int _atkLv;
				if (isLock == true) {
						// Both branches read the same field. The tens digit sets the large stars
						// and the ones digit sets the small stars.
						_atkLv =  _monsterMaster.getParamData (1).atkStarNum;
				} else {
						_atkLv =  _monsterMaster.getParamData (1).atkStarNum;
				} 
#region 星を表示
		//上はAttackの文字、下は星
		//上
		for( int ii=0; ii<5; ii++){
			PackedSpriteManager starPic1 = (PackedSpriteManager)Instantiate(UnitIconAttack_, Vector3.zero, Quaternion.identity);
			starPic1.name = string.Format("UnitIconAttack_{0}_{1}",ii,selectIndex);
			starPic1.transform.parent = UnitObject.transform;
			starPic1.transform.localScale = new Vector3(1,1,1);
			starPic1.transform.localPosition = new Vector3(-9+32*ii,37,-25);
			starPic1.gameObject.layer = gameObject.layer;
						//0-4範囲
			if(_atkLv/10 > ii){
				Vector3 starPos = starPic1.transform.localPosition;
				starPos.z = -25;
				starPic1.transform.localPosition = starPos;
			}else{
				Vector3 starPos = starPic1.transform.localPosition;
				starPos.z = -1000;
				starPic1.transform.localPosition = starPos;
			}
		}
		//下
		for( int i=0; i<10; i++){
			PackedSpriteManager starPic2 = (PackedSpriteManager)Instantiate(UnitIconAttackSmall_, Vector3.zero, Quaternion.identity);
			starPic2.name = string.Format("UnitIconAttackSmall_{0}_{1}",i,selectIndex);
			starPic2.transform.parent = UnitObject.transform;
			starPic2.transform.localScale = new Vector3(1,1,1);
			starPic2.transform.localPosition = new Vector3(-18+16*i,16,-25);
			starPic2.gameObject.layer = gameObject.layer;
			// Small star i is shown while i is below the ones digit. With 23, small stars 0–2 are
			// shown and 3–9 are hidden.
			if(_atkLv%10 > i){
				Vector3 starPos = starPic2.transform.localPosition;
				starPos.z = -25;
				starPic2.transform.localPosition = starPos;
			}else{
				Vector3 starPos = starPic2.transform.localPosition;
				starPos.z = -1000;
				starPic2.transform.localPosition = starPos;
			}
		}

//#####Lvで説明表示
		PackedSpriteManager LvPic = (PackedSpriteManager)Instantiate(UnitLv_, Vector3.zero, Quaternion.identity);
		LvPic.name = string.Format("UnitLv_{0}",selectIndex);
		LvPic.transform.parent = UnitObject.transform;
		LvPic.transform.localPosition = new Vector3(-127,-30,-30);
		LvPic.transform.localScale = new Vector3(1,1,1);
		LvPic.gameObject.layer = gameObject.layer;

		PackedSpriteManager LvNumber = (PackedSpriteManager)Instantiate(UnitLevelNum_, Vector3.zero, Quaternion.identity);
		// The names UnitLv_, UnitNum_ and UnitSoldout_ plus the index are what
		// SetUnitObjectDataExchange finds with GameObject.Find.
		LvNumber.name = string.Format("UnitNum_{0}",selectIndex);
		LvNumber.transform.parent = UnitObject.transform;
		LvNumber.transform.localPosition = new Vector3(-80,-28,-30);
		LvNumber.transform.localScale = new Vector3(1,1,1);
		LvNumber.gameObject.layer = gameObject.layer;
		LvNumber.SetAnim(0,0);

		PackedSpriteManager SoldOut = (PackedSpriteManager)Instantiate(UnitSoldout_, Vector3.zero, Quaternion.identity);
		SoldOut.name = string.Format("UnitSoldout_{0}",selectIndex);
		SoldOut.transform.parent = UnitObject.transform;
		SoldOut.transform.localScale = new Vector3(1,1,1);
		SoldOut.transform.localPosition = new Vector3(-103,-29,-30);
		SoldOut.gameObject.layer = gameObject.layer;
		// A unit not yet owned shows level and number. An owned unit shows them only while isLock
		// is true, and otherwise shows sold-out.
		if(!isExchange){
			Vector3 lvPos = LvPic.transform.localPosition;
			lvPos.z = -30;
			LvPic.transform.localPosition = lvPos;
			Vector3 numPos = LvNumber.transform.localPosition;
			numPos.z = -30;
			LvNumber.transform.localPosition = numPos;
			Vector3 soldoutPos = SoldOut.transform.localPosition;
			soldoutPos.z = -1000;
			SoldOut.transform.localPosition = soldoutPos;
		}else if(isLock == true){
			Vector3 lvPos = LvPic.transform.localPosition;
			lvPos.z = -30;
			LvPic.transform.localPosition = lvPos;
			Vector3 numPos = LvNumber.transform.localPosition;
			numPos.z = -30;
			LvNumber.transform.localPosition = numPos;
			Vector3 soldoutPos = SoldOut.transform.localPosition;
			soldoutPos.z = -1000;
			SoldOut.transform.localPosition = soldoutPos;
		}else{
			Vector3 lvPos = LvPic.transform.localPosition;
			lvPos.z = -1000;
			LvPic.transform.localPosition = lvPos;
			Vector3 numPos = LvNumber.transform.localPosition;
			numPos.z = -1000;
			LvNumber.transform.localPosition = numPos;
			Vector3 soldoutPos = SoldOut.transform.localPosition;
			soldoutPos.z = -30;
			SoldOut.transform.localPosition = soldoutPos;
		}
#endregion
	}
	
	void ChangePicPosScale (){
		// Nothing is recomputed while the first card's world x is unchanged. This also keeps
		// UintText from running every frame.
		if(_listItemContainer[0].transform.position.x == _oldPosX) return;
		for(int i=1; i<_UnitCount; i++){
						// A card counts as centered when its world x is above 353 and at most 643.
						// For example, x 500 is centered, x 353 is not, and x 643 is. When several
						// cards fall in the band, the last one wins _selectIndex.
						if (_listItemContainer [i - 1].transform.position.x > 643 || !(_listItemContainer [i - 1].transform.position.x > 353)) {
								//小さく　下げる
								_listItemContainer [i - 1].transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
				
								Vector3 itemPos = _listItemContainer [i - 1].transform.localPosition;
								itemPos.y = -45;
								_listItemContainer [i - 1].transform.localPosition = itemPos;
						} else {
								//	大きく　上げる
								_listItemContainer [i - 1].transform.localScale = new Vector3 (1f, 1f, 1f);
				
								Vector3 itemPos = _listItemContainer [i - 1].transform.localPosition;
								itemPos.y = 0;
								_listItemContainer [i - 1].transform.localPosition = itemPos;
					
								//今どこのキャラが中央にあるのかを知るために中央に来た時にドットとキャラIndexを更新する
								UnitNumCurrent.transform.localPosition = new Vector3 (-107 + 35 * (i), 275, -5);
								// This index is what _pushExchange and _exchangeSuccess act on.
								_selectIndex = i;
						}
		}
		_oldPosX = _listItemContainer[0].transform.position.x;
		
		// Redraws the description for the new _selectIndex.
		UintText ();
	}
	
	/// <summary>
	/// Uses the same band test as ChangePicPosScale but only sets y and moves the marker. It leaves
	/// the scale and _selectIndex as they are. It runs once after the z reset in
	/// InstantiateItemPic.
	/// </summary>
	void ChangePicPos (){
				for(int i=1; i<_UnitCount; i++){
						if (_listItemContainer [i - 1].transform.position.x > 643 || !(_listItemContainer [i - 1].transform.position.x > 353)) {
								//小さく　下げる
				
								Vector3 itemPos = _listItemContainer [i - 1].transform.localPosition;
								itemPos.y = -45;
								_listItemContainer [i - 1].transform.localPosition = itemPos;
						} else {
								//	大きく　上げる
				
								Vector3 itemPos = _listItemContainer [i - 1].transform.localPosition;
								itemPos.y = 0;
								_listItemContainer [i - 1].transform.localPosition = itemPos;
					
								//今どこのキャラが中央にあるのかを知るために中央に来た時にドットとキャラIndexを更新する
								UnitNumCurrent.transform.localPosition = new Vector3 (-107 + 35 * (i), 275, -5);
						}
				}
		
		}
		
	/// <summary>
	/// Adds skill name, ticket price and unit name texts to card id - 1. The skill text uses
	/// whatever _monsterMaster the caller loaded. The reload that follows uses the same
	/// OrderUnit[id] when called from InstantiateItemPic.
	/// </summary>
	void _createText ( int id ,  bool isLock  ){
		//スキル説明(あにめ)
		SpriteText skillText = (SpriteText)Instantiate(UnitText);
		skillText.color = Color.white;
		skillText.SetCharacterSize(30);
		if(isLock == true){
				skillText.text = _monsterMaster.getParamData (1).skillDispName;
		}else{
				skillText.text = _monsterMaster.getParamData (1).skillDispName;
		}
		skillText.name = string.Format("SkillText_{0}",id);
		skillText.transform.parent = _listItemContainer[id - 1].transform;
		skillText.transform.localPosition = new Vector3(50,-20,-30);
		skillText.gameObject.layer = gameObject.layer;
		_monsterMaster = (MonsterMaster) DataBase.GetMasterData(DataBase.MasterNames.MONSTER, OrderUnit[id]);
	
	    //チケットの値(スプライト)を表示
		SpriteText ticketText = (SpriteText)Instantiate(UnitText);
		ticketText.color = Color.white;
		ticketText.SetCharacterSize(45);
		//スキル購入チケットの値をここに代入	
		//チケット硬貨を1,2,3でなく100,200,300にしたこと、ゲーム設定ファイルの編集で設定出来るようにしたのでその修正
		ticketText.text = _monsterMaster.ticket_price.ToString();
		ticketText.name = string.Format("ticketText_{0}",id);
		ticketText.transform.parent = _listItemContainer[id - 1].transform;
		ticketText.transform.localPosition = new Vector3(20,-60,-40);
		ticketText.gameObject.layer = gameObject.layer;
		
		SpriteText charaText = (SpriteText)Instantiate(UnitText);
		charaText.color = UserData.ColorHex(2645964);
		charaText.SetCharacterSize(30);
		if(isLock == true){
				charaText.text = _monsterMaster.masterName;
		}else{
				charaText.text = _monsterMaster.masterName;
		}

		charaText.name = string.Format("CharaText_{0}",id);
		charaText.transform.parent = _listItemContainer[id - 1].transform;
		charaText.transform.localPosition = new Vector3(25,118,-40);
		charaText.gameObject.layer = gameObject.layer;
	}
	
		/// <summary>
		/// Creates the ticket total text. It gets no parent, so its local position is its world
		/// position. _exchangeSuccess later updates the same object.
		/// </summary>
		public void _createText ()
		{
				//現在のチケット枚数を表示
				TicketText = (SpriteText)Instantiate (UnitText);
				TicketText.SetCharacterSize (37);
				TicketText.Text = CommaDelimited (UserData.perfectTicketNum);
				TicketText.transform.localPosition = new Vector3 (904, -19, -10);
		}
	
		public void UintText ()
		{
				// Loads the centered unit. This also leaves _monsterMaster pointing at it for
				// later readers.
				_monsterMaster = (MonsterMaster)DataBase.GetMasterData (DataBase.MasterNames.MONSTER, OrderUnit [_selectIndex]);
				//説明文を表示
				if (_monsterMaster.text.Length < 22) {
						ExplainTextTop.text = _monsterMaster.text;
						ExplainTextDown.text = null;
						ExplainTextTop.transform.localPosition = new Vector3 (185, -521, -10);
				} else {//22以上の場合改行する
						//文字列を切り出す
						string description = _monsterMaster.text;
						ExplainTextTop.text = description.Substring (0, 22);
						ExplainTextDown.text = description.Substring (22, _monsterMaster.text.Length - 22);
						ExplainTextTop.transform.localPosition = new Vector3 (185, -495, -10);
						
				}
						//上段に

						ExplainTextTop.color = Color.white;
						ExplainTextTop.SetCharacterSize (47);
						ExplainTextTop.name = string.Format ("CharaText_{0}", _selectIndex);
						ExplainTextTop.gameObject.layer = gameObject.layer;
						ExplainTextDown.color = Color.white;
						ExplainTextDown.SetCharacterSize (47);
						ExplainTextDown.name = string.Format ("CharaText_{0}", _selectIndex);
						ExplainTextDown.transform.localPosition = new Vector3 (185, -547, -10);
						ExplainTextDown.gameObject.layer = gameObject.layer;
				
		}
	
		//数値を3桁ごとにコンマ区切りで表示する
		string  CommaDelimited ( int  inValue  )
{
		// The "#,0" pattern groups thousands and still prints a lone zero. For example, 1234567
		// gives "1,234,567" and 0 gives "0".
		return string.Format("{0:#,0}", inValue);
	}
	
	/// <summary>
	/// Does nothing when the centered unit is already in the party. Otherwise it works out the
	/// unlock state and opens the exchange dialog.
	/// </summary>
	void _pushExchange (){
	    bool isNoUse = true;
		// This mirrors the lock check in InstantiateItemPic, so the dialog's isLock flag agrees
		// with the card's gray state.
		int StageOpen = GetStageRealCount (UserData.openMainStage, getStageData (UserData.openMainStage).openSubId);
	    for( int i=0; i<UserData.partyIndexes.Length ; i++){
	    	if(OrderUnit[_selectIndex] == UserData.partyIndexes[i]){
						isNoUse = false;
						break;
	    	}
	    }
	    if(isNoUse == true){
	    	bool isLock = true;
			//ここは図鑑解放条件;
			UnLockMaster unlockmaster = (UnLockMaster)DataBase.GetMasterData(DataBase.MasterNames.UNLOCK, OrderUnit[_selectIndex]);	//指定したキャラのアンロック情報
			int unitopenStage = GetStageRealCount( unlockmaster.stageMainId, unlockmaster.stageSubId );
			// isLock becomes false once the unit's unlock stage has been reached.
			if(unitopenStage <= StageOpen){
				isLock = false;
			}

					// A new dialog is created per press at z -50. It gets the selected index, the
					// lock flag and this object.
					PowerUsing powerUsing = (PowerUsing)Instantiate(PowerUsing, new Vector3(0,0,-50), Quaternion.identity);
					powerUsing.ShowExchange(_selectIndex,isLock, gameObject);
					}
				}
		void OnGUI ()
		{
				// The test button is drawn only when LHUtil.IsProduct() returns false.
				if (LHUtil.IsProduct())
						return;
				if (GUI.Button (new Rect (Screen.width - 100, 0, 100, 50), "组合开放\0\0")) {
						//ユニットを開放
						foreach (int unitId in OrderUnit) {
								UserData.AddUnit (unitId);
						}
				}
		}
}
