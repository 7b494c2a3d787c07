/*
 * Shows a popup menu for one placed unit: a level-up button that carries the next-level and
 * current-level status windows, a sell button with its price, and delete and return buttons. The
 * creator must call setMapManager and setUnitData before Start, because Start's coroutine reads
 * both at once. Map touches and UI input stay locked while each animation runs, and button
 * handlers are wired only after the slide-in time. Every action unhooks the handlers, slides
 * buttons back, asks the map manager to delete the unit icon, then fades and destroys this object.
 * Update compares UserData.cost with the level-up price each frame.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class UnitMenuManager : MonoBehaviour
{
	//─────────────────────────────────────로컬변수
	//------- 연출 관련 ---------
	public float iconMoveTime;
	/// <summary>
	/// Number of hide/show cycles in _blinkObject; each cycle lasts twice iconBlinkTime.
	/// </summary>
	public int iconBlinkNum;
	public float iconBlinkTime;
	/// <summary>
	/// Length of the final fade in _endOfIcon before this object is destroyed.
	/// </summary>
	public float iconDeleteTime;

	//------- Unity Prefab ---------
	//char_icon_Xを格納
	public UIButton[] charaIcons;
	public StatusWindowManager statusWindow;
	/// <summary>
	/// Not set in the Inspector: _appearStatusWindow instantiates it from charaIcons[masterId], and
	/// the status windows, labels and level cost text are parented under it.
	/// </summary>
	UIButton _btnLevelup;
	public UIButton btnSell;
	public UIButton btnDelete;

	//-------- Unity Prefabのやつが使う変数 -----------
	public PackedSpriteManager levelLabelBig;
	public PackedSpriteManager levelLabelSmall;
	public GameObject nextAllow;
	public PackedSpriteManager levelupAllow;
	public SpriteText costTextIcon;
	SpriteText _levelupTextIcon;
	SpriteText _sellTextIcon;

	//-------- Inspector가 사용하는 변수 -----------
	public Vector3 levelupPos;
	public Vector3 beforeWindowPos;
	public Vector3 sellPos;
	public Vector3 levelLabelBigPos;
	public Vector3 levelLabelSmallPos;
	public Vector3 nextAllowPos;
	public Vector3 levelupAllowPos;
	public Vector3 sellCostTextPos;
	public Vector3 levelupCostTextPos;	
	/// <summary>
	/// Update reparents this marker under _statusWindow and moves it to z -30 when the cost is
	/// short, or to z -1000 otherwise.
	/// </summary>
	public PackedSpriteManager Costshortage;
	
	public GameObject subFrame;
	public UIButton btnSubReturn;
	public Vector3 returnPos;

	//-------- 계산용 변수 -----------
	int _levelCost;
	int _sellCost;

	//-------- 기타 관련용 클래스 -----------	
	AnimeManager _anim;
	UnitData _unitData;
	MapManager _mapManager;
	/// <summary>
	/// Holds the window for level + 1 on the level-up icon, while _beforeWindow holds the current
	/// level; both exist only when the unit is below max level.
	/// </summary>
	StatusWindowManager _statusWindow;
	StatusWindowManager _beforeWindow;
	/// <summary>
	/// False only while _levelup runs, so Update can tell a cost drop caused by the level-up
	/// payment from a real shortage.
	/// </summary>
	bool _isLevelupEnd = true;

	//─────────────────────────────────────퍼블릭함수
	public virtual void Awake()
	{
		_anim = AnimeManager.GetInstance();
		nextAllow.SetActive(false);
	}
	
	public virtual void Start()
	{
		StartCoroutine(_appearBtn());
	}

	public virtual void Update()
	{
		// Nothing runs until setUnitData has been called.
		if(_unitData == null)
			return;

		// 코스트 비교, 만렙확인 
		if(!_btnLevelup.controlIsEnabled && UserData.cost >= _levelCost && !_unitData.isLevelMax)
		{
			// The disabled check in the condition makes this block run once, when the cost first
			// covers the price; for example cost 120 against a price of 100 turns the button on.
			_btnLevelup.controlIsEnabled = true;
			levelupAllow.SetAnim(0,0);
			_statusWindow.changeLabel(_unitData.monsterData.unitType, 0);
			_statusWindow.setColorEnabled();
			Costshortage.transform.parent = _statusWindow.transform;
			Vector3 pos = Costshortage.transform.localPosition;
			pos.z = -1000;
			Costshortage.transform.localPosition = pos;
			//자식컬러 변환부 -----
			_beforeWindow.changeLabel(_unitData.monsterData.unitType, 0);
			//--------
		}			
		else if(UserData.cost < _levelCost)
		{

			// Runs every frame while the cost is short, for example cost 80 against a price of
			// 100.
			_statusWindow.changeLabel(_unitData.monsterData.unitType, 1);
			if(_isLevelupEnd)//레벨업애니메이션 도중이 아닐때, 비용 부족해질때
			{
				Costshortage.transform.parent = _statusWindow.transform;
				Costshortage.transform.localPosition = new Vector3(10, 10, -30);
			}
			else//도중에는 자식컬러를 원래대로 돌림
			{
				// During _levelup the price has already been taken, so cost 150 and price 100
				// leave 50 < 100; this branch restores the enabled look instead of showing a
				// shortage mid-animation.
				_btnLevelup.controlIsEnabled = true;
				levelupAllow.SetAnim(0,0);
				_statusWindow.changeLabel(_unitData.monsterData.unitType, 0);
				_statusWindow.setColorEnabled();
				Costshortage.transform.parent = _statusWindow.transform;
				Vector3 pos = Costshortage.transform.localPosition;
				pos.z = -1000;
				Costshortage.transform.localPosition = pos;
			}
		}					

		//レベルアップを押した時に指を離したら解除
		if(_btnLevelup.whenToInvoke == POINTER_INFO.INPUT_EVENT.RELEASE
			&& _btnLevelup.controlState != UIButton.CONTROL_STATE.ACTIVE)
			_revertButton();
	}

	//Appear status window ----------------------
	IEnumerator _appearBtn()
	{
		//모바일 데모판 꼼수 수정. 단말기에서 스트레스 테스트중에 이 곳 관련된 버그가 있었던 것 같은데, 크래쉬 코드 보건데, 캔슬이 풀린 상태에서 아직 코루틴이 실행되는 버그.
		_mapManager.touchManager.SetTouchFlag(false);
		// Input stays locked until the handlers are wired after iconMoveTime.
		UIManager.instance.LockInput();		
		
		//status window
		_appearStatusWindow();		
		//fade in
		subFrame.gameObject.SetActive(true);
		// Each _fadeInObject starts its own coroutines and returns at once, so all four elements
		// animate together.
		StartCoroutine(_fadeInObject(_btnLevelup, new Vector3(0, 0, -5), this.levelupPos));
		StartCoroutine(_fadeInObject(btnSell, new Vector3(0, 0, -5), this.sellPos));
		StartCoroutine(_fadeInObject(subFrame.gameObject, new Vector3(0, -65, 0), new Vector3(0, -65, 0)));
		StartCoroutine(_fadeInObject(btnSubReturn.gameObject, new Vector3(0, 0, -10), returnPos));
		//cost text
		_levelCost = _unitData.isLevelMax ? 0 : _unitData.GetLevelupCost();
		_sellCost = _unitData.GetSellCost();
		_createCostTextIcon();
		//disable up&sell button
		_btnLevelup.controlIsEnabled = false;

		//end
		yield return new WaitForSeconds(iconMoveTime);
		// Handlers are attached only after the slide-in, so taps during the animation trigger
		// nothing.
		btnDelete.SetValueChangedDelegate(_pushBtnDelete);
		// Level-up takes two steps: a press goes to _pressBtnLevelup, which switches the button to
		// fire on release.
		_btnLevelup.SetValueChangedDelegate(_pressBtnLevelup);
		btnSubReturn.SetValueChangedDelegate(_pushBtnReturn);
		//튜토리얼 버전이면 sell를 disable		
		if( Application.loadedLevelName == "Tutorial" )
			btnSell.controlIsEnabled = false;

		// The handler is attached even in the Tutorial scene, where the button was disabled just
		// above.
		btnSell.SetValueChangedDelegate(_pushBtnSell);
		_mapManager.touchManager.SetTouchFlag(true);
		UIManager.instance.UnlockInput();
	}

	/// <summary>
	/// At max level, builds one icon with a full-color current-level window and a big label at
	/// frame level-2. Otherwise it builds an icon with the level + 1 window, a big label at frame
	/// level-1, and a smaller, half-filtered copy of the icon carrying the current-level window.
	/// For example, level 3 gives frame 2, and max level 5 gives frame 3.
	/// </summary>
	void _appearStatusWindow()
	{
		if(_unitData.isLevelMax)
		{
			_btnLevelup = (UIButton)Instantiate(charaIcons[_unitData.masterId]);
			_btnLevelup.transform.parent = transform;
			_btnLevelup.controlIsEnabled = false;

			StatusWindowManager window = (StatusWindowManager)Instantiate(statusWindow);
			window.transform.parent = _btnLevelup.transform;
			window.transform.localPosition = window.statusWindowPos;
			window.setData(_unitData.monsterData, _unitData.level, _unitData.monsterData.unitType);
			window.setColorEnabled();

			PackedSpriteManager levelLabel = (PackedSpriteManager)Instantiate(levelLabelBig);
			levelLabel.transform.parent = _btnLevelup.transform;
			levelLabel.transform.localPosition = levelLabelBigPos;
			levelLabel.SetAnim(0, _unitData.level-2);

			levelupAllow.transform.parent = _btnLevelup.transform;
			levelupAllow.transform.localPosition = levelupAllowPos;
			levelupAllow.SetAnim(0, 2);
		}
		else
		{
			//강화전 유닛
			_btnLevelup = (UIButton)Instantiate(charaIcons[_unitData.masterId]);
			_btnLevelup.transform.parent = transform;

			//강화전 스테이터스창
			//perform processing forward status window でレベルアップ前初期化___
			_statusWindow = (StatusWindowManager)Instantiate(statusWindow);
			_statusWindow.transform.parent = _btnLevelup.transform;
			_statusWindow.transform.localPosition = _statusWindow.statusWindowPos;
			// This window shows the stats after the upgrade, while _beforeWindow below shows the
			// current ones.
			_statusWindow.setData(_unitData.monsterData, _unitData.level + 1);
			_statusWindow.changeLabel(_unitData.monsterData.unitType, 0);

			//마크
			nextAllow.transform.parent = _btnLevelup.transform;
			nextAllow.transform.localPosition = nextAllowPos;
			nextAllow.SetActive(true);	

			levelupAllow.transform.parent = _btnLevelup.transform;
			levelupAllow.transform.localPosition = levelupAllowPos;
			levelupAllow.SetAnim(0, 2);	

			//レベル__
			PackedSpriteManager levelLabel = (PackedSpriteManager)Instantiate(levelLabelBig);
			levelLabel.transform.parent = _btnLevelup.transform;
			levelLabel.transform.localPosition = levelLabelBigPos;
			levelLabel.SetAnim(0, _unitData.level-1);	
			//perform processing backward status window 強化後のユニット画像
			UIButton beforeIcon = (UIButton)Instantiate(charaIcons[_unitData.masterId]);
			beforeIcon.transform.parent = _btnLevelup.transform;
			beforeIcon.transform.localPosition = beforeWindowPos;
			beforeIcon.controlIsEnabled = false;

			//세팅 강화후 스테이터스창
			_beforeWindow = (StatusWindowManager)Instantiate(statusWindow);
			_beforeWindow.transform.parent = beforeIcon.transform;
			_beforeWindow.transform.localPosition = _beforeWindow.statusWindowPos;
			_beforeWindow.setData(_unitData.monsterData, _unitData.level);
			_beforeWindow.changeLabel(_unitData.monsterData.unitType, 1);
			// The current-level copy is shown at 85% size and 0.5 filter beside the upgrade.
			beforeIcon.transform.localScale = new Vector3(0.85f, 0.85f, 1);
			_beforeWindow.allFilter(0.5f);
			//강화후 레벨__
			PackedSpriteManager smallLevelLabel = (PackedSpriteManager)Instantiate(levelLabelSmall);
			smallLevelLabel.transform.parent = _btnLevelup.transform;
			smallLevelLabel.transform.localPosition = levelLabelSmallPos;
			smallLevelLabel.SetAnim(0, _unitData.level-1);
		}			
	}
	
	//レベルアップと売却金額icon出す
	void _createCostTextIcon()
	{
		// A zero price gets no text, so _levelupTextIcon stays null for max-level units.
		if(_levelCost > 0)
		{
			_levelupTextIcon = (SpriteText)Instantiate( costTextIcon );
			_levelupTextIcon.transform.parent = _btnLevelup.transform;
			_levelupTextIcon.transform.localPosition =this.levelupCostTextPos;
			_levelupTextIcon.Text = _levelCost.ToString();
		}			

		if(_sellCost > 0)
		{
			_sellTextIcon = (SpriteText)Instantiate( costTextIcon );
			// The sell copy of the cost icon hides its child sprite and keeps only the number.
			PackedSpriteManager iconSprite = (PackedSpriteManager)_sellTextIcon.GetComponentInChildren(typeof(PackedSpriteManager));
			iconSprite.gameObject.SetActive(false);

			_sellTextIcon.transform.parent = this.btnSell.transform;
			_sellTextIcon.transform.localPosition = sellCostTextPos;
			_sellTextIcon.Text = _sellCost.ToString();
		}
	}

	//round
	void _pushBtnDelete(IUIObject obj)
	{
		StartCoroutine(_btnDelete());
	}

	/// <summary>
	/// Works the same as _btnReturn: both slide both buttons out and close the menu without
	/// changing the unit.
	/// </summary>
	IEnumerator _btnDelete()
	{
		//fade out status window
		_mapManager.touchManager.SetTouchFlag(false);
		UIManager.instance.LockInput();				

		_deleteButtonDelegate();	
		// Moving by the negated offset returns each button the distance it travelled in.
		StartCoroutine(_anim.DiffMove(_btnLevelup.transform, this.iconMoveTime, -this.levelupPos));
		StartCoroutine(_anim.DiffMove(btnSell.transform, this.iconMoveTime, -this.sellPos));

		// The map icon is removed first, and this menu fades and is destroyed in _endOfIcon.
		_mapManager.deleteUnitIcon();
		
		//end
		yield return StartCoroutine(_endOfIcon());
		_mapManager.touchManager.SetTouchFlag(true);
		UIManager.instance.UnlockInput();
	}
	void _pushBtnReturn(IUIObject obj)
	{
		StartCoroutine(_btnReturn());
	}

	IEnumerator _btnReturn()
	{
		//fade out status window
		_mapManager.touchManager.SetTouchFlag(false);
		UIManager.instance.LockInput();				

		_deleteButtonDelegate();	
		StartCoroutine(_anim.DiffMove(_btnLevelup.transform, this.iconMoveTime, -this.levelupPos));
		StartCoroutine(_anim.DiffMove(btnSell.transform, this.iconMoveTime, -this.sellPos));

		_mapManager.deleteUnitIcon();
		
		//end
		yield return StartCoroutine(_endOfIcon());
		_mapManager.touchManager.SetTouchFlag(true);
		UIManager.instance.UnlockInput();
	}

	//forward_revert レベルアップを押しかけている状態に戻す
	void _pressBtnLevelup(IUIObject obj)
	{
		// SetValueChangedDelegate swaps the handler, so releasing the button now runs
		// _pushBtnLevelup. Update calls _revertButton if the button leaves the ACTIVE state while
		// it is in release mode.
		_statusWindow.changeLabel(_unitData.unitType, 1);
		_btnLevelup.whenToInvoke = POINTER_INFO.INPUT_EVENT.RELEASE;
		_btnLevelup.SetValueChangedDelegate(_pushBtnLevelup);
		levelupAllow.SetAnim(0,1);
	}

	void _revertButton()
	{
		// Undoes _pressBtnLevelup: fires on press again, with the first-step handler and the idle
		// arrow.
		_statusWindow.changeLabel(_unitData.unitType, 0);
		_btnLevelup.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
		_btnLevelup.SetValueChangedDelegate(_pressBtnLevelup);
		levelupAllow.SetAnim(0,0);
	}

	void _pushBtnLevelup(IUIObject obj)
	{
		StartCoroutine(_levelup());
	}

	//レベルアップ
	IEnumerator _levelup()
	{
		// Set before the payment so Update treats the lowered cost as part of the level-up.
		_isLevelupEnd = false;
		//mapのボタン関数止めて margin hit test機能 全體 stop
		_mapManager.touchManager.SetTouchFlag(false);
		UIManager.instance.LockInput();		

		_deleteButtonDelegate();
		StartCoroutine(_anim.DiffMove(btnSell.transform, this.iconMoveTime, -this.sellPos));
		//button function (up&sell)停止
		_btnLevelup.controlIsEnabled = false;
		btnSell.controlIsEnabled = false;
		// Blinks the level-up icon while the sell button slides away. The unit is then leveled and
		// the price taken from UserData.cost.
		StartCoroutine(_blinkObject(_btnLevelup.gameObject));

		//levelup!
		_unitData.charaManager.levelupUnit(_unitData);

		//making good by coin　コインを減らす
		UserData.cost -= _levelCost;

		// The price that was taken is the one fixed when the menu opened, not one read again after
		// the level-up.
		_mapManager.deleteUnitIcon();

		//end		
		yield return StartCoroutine(_endOfIcon());
		_mapManager.touchManager.SetTouchFlag(true);
		UIManager.instance.UnlockInput();

		// Lets Update show shortage again from here on.
		_isLevelupEnd = true;
	}

	//売却
	void _pushBtnSell(IUIObject obj)
	{
		StartCoroutine(_btnSell());
	}

	IEnumerator _btnSell()
	{		
		_mapManager.touchManager.SetTouchFlag(false);
		UIManager.instance.LockInput();		

		_deleteButtonDelegate();
		StartCoroutine(_anim.DiffMove(_btnLevelup.transform, this.iconMoveTime, -this.levelupPos));
		//button function (up&sell)停止
		_btnLevelup.controlIsEnabled = false;
		btnSell.controlIsEnabled = false;
		// The sell icon blinks while the level-up icon slides away, then the unit is sold through
		// its charaManager.
		StartCoroutine(_blinkObject(btnSell.gameObject));

		//売却！
		_unitData.charaManager.sellUnit(_unitData);

		_mapManager.deleteUnitIcon();
			
		//end
		yield return StartCoroutine(_endOfIcon());	
		_mapManager.touchManager.SetTouchFlag(true);
		UIManager.instance.UnlockInput();
	}

	//ボタン削除用　アイコン削除前に、現在表示しているbuttonから関数呼び出し　削除したなら以後ボタンが押されないようにする余裕を挿してから
	void _deleteButtonDelegate()
	{
		// Unity's null check skips the Destroy if an earlier action already destroyed the button.
		if( btnDelete )
			Destroy(btnDelete.gameObject);

		// Removing the handlers stops a second action from starting while the exit animation
		// plays.
		_btnLevelup.RemoveValueChangedDelegate(_pushBtnLevelup);
		btnSell.RemoveValueChangedDelegate(_pushBtnSell);		
		btnSubReturn.RemoveValueChangedDelegate(_pushBtnReturn);
	}
	//end of void

	IEnumerator _fadeInObject(UIButton inBtn, Vector3 startPos, Vector3 endPos)
	{
		//pop up in button
		inBtn.controlIsEnabled = true;
		// Only the UIButton overload enables the control. Both overloads end at once and leave the
		// animations running.
		StartCoroutine(_anim.FadeIn(inBtn, this.iconMoveTime));
		StartCoroutine(_anim.SimpleMove(inBtn.transform, this.iconMoveTime, startPos, endPos));
		yield break;
	}

	IEnumerator _fadeInObject(GameObject go, Vector3 startPos, Vector3 endPos)
	{
		StartCoroutine(_anim.FadeIn(go, this.iconMoveTime));
		StartCoroutine(_anim.SimpleMove(go.transform, this.iconMoveTime, startPos, endPos));
		yield break;
	}
		
	//ボタンを点灯
	IEnumerator _blinkObject(GameObject go)
	{
		// For example, 3 cycles at 0.1 seconds each take 0.6 seconds, and the object ends hidden.
		for(int i = 0; i < iconBlinkNum; i++)
		{
			// The object may be destroyed during a wait, for example when _endOfIcon destroys this
			// menu and its children.
			if(go == null) //턴종료 버그인데, 알 수는 없음.
				yield break;
			go.SetActive(false);
			yield return new WaitForSeconds(iconBlinkTime);
			if(go == null)
				yield break;
			go.SetActive(true);
			yield return new WaitForSeconds(iconBlinkTime);
		}
		if(go != null)
			go.SetActive(false);
	}

	//end anim of status icon
	//UnitMenuManager _endOfIcon()じゃなく　コルーチンを　IEnumeratorにする(_endOfIcon())じゃなく　StartCoroutine(_endOfIcon())使うと中途で終わる
	IEnumerator _endOfIcon()
	{
		//暗くする
		yield return StartCoroutine(_anim.FadeOut(this.gameObject,this.iconDeleteTime));
		//remain object in scene	//오브젝트 파괴해주기
		Destroy(this.gameObject);
	}	
	//end of void

	//─────────────────────────────────────세터게터
	public virtual void setMapManager(MapManager inMapManager)
	{
		// Must be set before Start, since _appearBtn uses the touch manager at once.
		_mapManager = inMapManager;		
	}

	public virtual void setUnitData(UnitData inUnitData)
	{
		// Update stays idle until this is set, and _appearBtn needs it at Start.
		_unitData = inUnitData;
	}
	public virtual void Main(){}
}
