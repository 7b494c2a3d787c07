/*
 * Shows a unit-selection menu over the map. The deck's slots appear as sub buttons that fade in to
 * set offsets, and each one carries a cost label and a status window. A press on a sub button
 * shows that unit's range on the map through the MapManager. A following tap takes the cost from
 * UserData and hands the unit to setSelectUnit. Update enables buttons once their cost can be
 * paid, and the first exit handler sets _isEnd so that no other exit runs. setMapManager has to be
 * called before any handler runs, because _mapManager is used without a null check.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]

public class SelectIconManager   : MonoBehaviour {
	/// <summary>
	/// Six slots: the first half is read from DeckA and the second half from DeckB.
	/// </summary>
	private static int ICON_COUNT = 6; //ディフォルト
	/// <summary>
	/// Used as masterIds when every deck slot is -1.
	/// </summary>
	private static int[] DefaultMasterIds = new int[] { 0, 1, 2, 3, 4, 5 }; //ディフォルト
	/// <summary>
	/// One local offset per slot, in the same order as masterIds. Sub buttons move from (0,0,-10)
	/// to these offsets, and the exits move them back by the negated offset.
	/// </summary>
	private static Vector3[] DefaultSubPos = new Vector3[] {
		new Vector3(53, 110, -10),
		new Vector3(-173, 110, -10),
		new Vector3(118, -26, -10),
		new Vector3(-255, -26, -10),
		new Vector3(88, -158, -10),
		new Vector3(-221, -158, -10)
	}; //ディフォルト
	/// <summary>
	/// Indexed by master id, so every party unit id must be a valid index into this array.
	/// </summary>
	public UIButton[] btnSubIcons;
	/// <summary>
	/// Prefab for slots whose id is 3 or is not a party unit.
	/// </summary>
	public UIButton lockBtn;
	/// <summary>
	/// GetUseMasterIds fills index 1 with the deck's ids.
	/// </summary>
	public IconData[] iconDatas;
	public GameObject subObject;
	public GameObject subFrame;
	public float iconMoveTime;
	public int iconBlinkNum;
	public float iconBlinkTime;
	/// <summary>
	/// Used as the fade-out length and as the wait in _deleteMain, _deleteSub and _endOfIcon.
	/// </summary>
	public float iconDeleteTime;
	public UIButton btnSubReturn;
	public Vector3 returnPos;
	public UIButton btnDelete;
	public StatusWindowManager statusWindow;
	public SpriteText costTextIcon;
	/// <summary>
	/// Local position of each cost label under its sub button.
	/// </summary>
	private	Vector3 costTextIconPos = new Vector3(30, -58, -5);
	private	GameObject _subObject = null;
	private	UIButton[] _subBtns = null;
	private SpriteText[] _costTextIcons = null;
	/// <summary>
	/// Set by the first delete or confirm handler, so later clicks return at once and _endOfIcon
	/// runs only once.
	/// </summary>
	private	bool _isEnd = false;
	private	AnimeManager _anim;
	private	MapManager _mapManager;
	/// <summary>
	/// Passed with the unit's range to appearDispRange; setFullPos sets it.
	/// </summary>
	private	Vector3 _iconFullPos;
	private	IconData _selectedIcon;
	/// <summary>
	/// The arrays below run parallel to masterIds by slot index, and _monsterDatas stays null for
	/// locked slots.
	/// </summary>
	private	MonsterData[] _monsterDatas = null;
	private	StatusWindowManager[] _statusWindows = null;
	
	public void Awake ()
	{
		this._anim = AnimeManager.GetInstance();
		this._isEnd = false;
		
		for (int i = 0; i < iconDatas.Length; i++) {
			// Gives each IconData a back reference to this manager.
			iconDatas[i].setSelectIconManager(this);
		}
	}

	public void Start ()
	{
		// Must run before _appearBtnSub, which reads _selectedIcon.masterIds and subPos.
		this.GetUseMasterIds();
		this.StartCoroutine(this._appearBtnSub());
	}

	public void Update ()
	{
		// Nothing to do until _appearBtnSub has allocated the slot arrays.
		if (this._selectedIcon == null || this._costTextIcons == null) {
			return;
		}
		for (var i= 0; i < this._costTextIcons.Length; i++) {
			// Locked slots have no MonsterData, so they are skipped here.
			if (this._selectedIcon.masterIds[i] == 3) {
				continue;
			} else if (!UserData.IsPartyUnitId(this._selectedIcon.masterIds[i])) {
				continue;
			}
			else if (!this._subBtns[i].controlIsEnabled && UserData.cost >= this._selectedIcon.getCost(i)) {
				this._subBtns[i].controlIsEnabled = true;
				this._statusWindows[i].changeLabel(this._monsterDatas[i].unitType, 0);
				this._statusWindows[i].setColorEnabled();
			} else if (UserData.cost < this._selectedIcon.getCost(i)) {
				this._statusWindows[i].changeLabel(this._monsterDatas[i].unitType, 1);
			}
		}
		// A button that _pressBtnSub switched to TAP mode and that is no longer ACTIVE goes back
		// to press mode.
		foreach (UIButton ub in this._subBtns) {
			if (ub.whenToInvoke == POINTER_INFO.INPUT_EVENT.TAP &&
				ub.controlState != UIButton.CONTROL_STATE.ACTIVE) this._revertButton(ub);
		}
	}

	/// <summary>
	/// Fills masterIds from the saved decks. With six slots, slots 0-2 read DeckA[0..2], and slots
	/// 3-5 read DeckB[3%3..5%3], which is DeckB[0..2].
	/// </summary>
	public void GetUseMasterIds ()
	{
		var hasDeckUnit = false;
		var commonData = new CommonData();
		var masterId = 0;
		var deckIndex = 0;
		this._selectedIcon = this.iconDatas[1];
		this._selectedIcon.masterIds = new int[SelectIconManager.ICON_COUNT];
		for (var i = 0; i < SelectIconManager.ICON_COUNT; i++) {
			if (i < SelectIconManager.ICON_COUNT / 2) {
				deckIndex = i;
				masterId = commonData.DeckA[deckIndex];
			} else {
				deckIndex = i % (SelectIconManager.ICON_COUNT / 2);
				masterId = commonData.DeckB[deckIndex];
			}
			// -1 marks an empty deck slot, and any other id means the deck is in use.
			if (masterId != -1) hasDeckUnit = true;
			this._selectedIcon.masterIds[i] = masterId;
		}
		// This assigns the shared static array itself, not a copy.
		if (!hasDeckUnit) this._selectedIcon.masterIds = SelectIconManager.DefaultMasterIds; //ディフォルト
		this._selectedIcon.subPos = SelectIconManager.DefaultSubPos; //ディフォルト
	}

	/// <summary>
	/// Closes the menu from the main-icon stage: each main icon slides back by its mainPos, and the
	/// map's select icon is removed.
	/// </summary>
	private	void _pushBtnMainDelete (IUIObject obj)
	{
		if (this._isEnd) return;
		this._isEnd = true;
		Destroy(this.btnDelete.gameObject);
		this._mapManager.touchManager.SetTouchFlag(false);
		for (var i = 0; i < this.iconDatas.Length; i++) {
			this.iconDatas[i].btnMainIcon.RemoveValueChangedDelegate(_pushBtnMain);
			this.StartCoroutine(this._anim.DiffMove (this.iconDatas[i].btnMainIcon.transform, this.iconMoveTime, -this.iconDatas[i].mainPos));
		}
		this._mapManager.deleteSelectIcon();
		this._mapManager.touchManager.SetTouchFlag(true);
		this.StartCoroutine(this._endOfIcon());
	}

	/// <summary>
	/// Closes the menu from the sub stage by sliding every sub button and the return button back by
	/// their offsets before the final fade.
	/// </summary>
	private	void _pushBtnSubDelete (IUIObject obj)
	{
		if (this._isEnd) return;
		this._isEnd = true;
		GameObject.Destroy(this.btnDelete.gameObject);
		this.btnSubReturn.RemoveValueChangedDelegate(delegate(IUIObject o) { this._pushBtnSubReturn(); });
		this.StartCoroutine(this._anim.DiffMove (this.btnSubReturn.transform, this.iconMoveTime, -returnPos));
		for (var i = 0; i < this._selectedIcon.masterIds.Length; i++) {
			this._subBtns[i].RemoveValueChangedDelegate(_pushBtnSub);
			this.StartCoroutine(this._anim.DiffMove (this._subBtns[i].transform, this.iconMoveTime, -this._selectedIcon.subPos[i]));
		}
		this._mapManager.deleteSelectIcon();
		this.StartCoroutine(this._endOfIcon());
	}

	/// <summary>
	/// Takes the chosen icon from the button's Data and stops further main taps before moving on to
	/// the sub stage.
	/// </summary>
	private	void _pushBtnMain (IUIObject obj)
	{
		this._selectedIcon = (IconData)obj.Data;
		for (var i = 0; i < this.iconDatas.Length; i++) {
			this.iconDatas[i].btnMainIcon.RemoveValueChangedDelegate(_pushBtnMain);
		}
		this.btnDelete.RemoveValueChangedDelegate(_pushBtnMainDelete);
		this.StartCoroutine( this._nextAction() );
	}

	/// <summary>
	/// Blocks map touches and UI input until the main icons are gone and the sub buttons have
	/// finished appearing.
	/// </summary>
	private	IEnumerator _nextAction ()
	{
		this._mapManager.touchManager.SetTouchFlag(false);
		UIManager.instance.LockInput();
		yield return StartCoroutine(this._deleteMain());
		yield return StartCoroutine(this._appearBtnSub());
		UIManager.instance.UnlockInput();
		this._mapManager.touchManager.SetTouchFlag(true);
	}

	/// <summary>
	/// The chosen icon blinks while the others slide back and fade. Only iconDeleteTime is awaited,
	/// not those coroutines.
	/// </summary>
	private	IEnumerator _deleteMain ()
	{
		for (var i = 0; i < this.iconDatas.Length; i++) {
			if (this.iconDatas[i] == this._selectedIcon) {
				this.StartCoroutine(this._blinkObject(this.iconDatas[i].btnMainIcon.gameObject));
			} else {
				this.StartCoroutine(this._fadeOutObject(this.iconDatas[i].btnMainIcon.gameObject, -this.iconDatas[i].mainPos));
			}
		}
		yield return new WaitForSeconds(this.iconDeleteTime);
	}

	/// <summary>
	/// Builds one button per slot under a new _subObjects parent. Each starts disabled, and Update
	/// enables it when it is affordable.
	/// </summary>
	private	IEnumerator _appearBtnSub ()
	{
		this.subFrame.gameObject.SetActive(true);
		this.btnSubReturn.gameObject.SetActive(true);
		this.btnDelete.SetValueChangedDelegate(_pushBtnSubDelete);
		this._subObject = new GameObject("_subObjects");
		this._subObject.transform.parent = this.transform;
		this._subObject.transform.localPosition = Vector3.zero;
		this._subBtns = new UIButton[this._selectedIcon.masterIds.Length];
		this._costTextIcons = new SpriteText[this._selectedIcon.masterIds.Length];
		this._statusWindows = new StatusWindowManager[this._selectedIcon.masterIds.Length];
		this._monsterDatas = new MonsterData[this._selectedIcon.masterIds.Length];
		for (var i = 0; i < this._selectedIcon.masterIds.Length; i++) {
			// Party units other than id 3 get their own icon, MonsterData, a level-1 cost and a
			// cost label. Any other slot gets the lock prefab and only a status window.
			if (UserData.IsPartyUnitId(_selectedIcon.masterIds[i]) && _selectedIcon.masterIds[i] != 3) {
				this._subBtns[i] = (UIButton)GameObject.Instantiate(this.btnSubIcons[_selectedIcon.masterIds[i]]);
				this._monsterDatas[i] = DataBase.GetMonsterData(_selectedIcon.masterIds[i]);
				this._selectedIcon.setCost(i, this._monsterDatas[i].buyCost(1));
				this._createBtnCost(i);
				this._createBtnStatus(i);
			} else {
				this._subBtns[i] = (UIButton)GameObject.Instantiate(this.lockBtn);
				this._createBtnStatus(i);
			}
			this._subBtns[i].transform.parent = this._subObject.transform;
			this._subBtns[i].transform.localPosition = Vector3.zero;
			this._subBtns[i].controlIsEnabled = false;
			this.StartCoroutine(this._fadeInObject(this._subBtns[i].gameObject, new Vector3(0, 0, -10), this._selectedIcon.subPos[i]));
		}
		this.StartCoroutine(this._fadeInObject(this.subFrame.gameObject, new Vector3(0, -65, 0), new Vector3(0, -65, 0)));
		this.StartCoroutine(this._fadeInObject(this.btnSubReturn.gameObject, new Vector3(0, 0, -10), this.returnPos));
		// Handlers are attached only after the fade-in time, so a slot can't be pressed while it
		// is still moving.
		yield return new WaitForSeconds(this.iconMoveTime);
		for (var i = 0; i < this._selectedIcon.masterIds.Length; i++) {
			// The slot index stored in Data is how the press, revert and tap handlers find the
			// parallel arrays.
			this._subBtns[i].Data = i;
			this._subBtns[i].SetValueChangedDelegate(_pressBtnSub);
		}
		// The return button closes the menu through the same handler as the delete button.
		this.btnSubReturn.SetValueChangedDelegate(_pushBtnSubDelete);
	}

	/// <summary>
	/// Parents a copy of the cost label to the slot's button and shows the cost that _appearBtnSub
	/// has just set.
	/// </summary>
	private	void _createBtnCost (int index)
	{
		this._costTextIcons[index] = (SpriteText)GameObject.Instantiate(this.costTextIcon);
		this._costTextIcons[index].transform.parent = this._subBtns[index].transform;
		this._costTextIcons[index].transform.localPosition = this.costTextIconPos;
		this._costTextIcons[index].Text = this._selectedIcon.getCost(index).ToString();
	}

	/// <summary>
	/// Locked slots have no MonsterData, so they show label type 2 instead of unit data.
	/// </summary>
	private	void _createBtnStatus (int index)
	{
		this._statusWindows[index] = (StatusWindowManager)GameObject.Instantiate(this.statusWindow);
		this._statusWindows[index].transform.parent = this._subBtns[index].transform;
		this._statusWindows[index].transform.localPosition = this._statusWindows[index].statusWindowPos;
		if (this._monsterDatas[index] != null) {
			this._statusWindows[index].setData(this._monsterDatas[index], 1);
		} else {
			this._statusWindows[index].changeLabel(2, 0);
		}
	}

	/// <summary>
	/// First step of a selection: the slot shows label 1, its next event becomes a tap that calls
	/// _pushBtnSub, and the unit's level-1 range appears on the map.
	/// </summary>
	private	void _pressBtnSub (IUIObject obj)
	{
		this._statusWindows[(int)obj.Data].changeLabel(this._monsterDatas[(int)obj.Data].unitType, 1);
		UIButton ub = obj as UIButton;
		ub.whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
		ub.SetValueChangedDelegate(_pushBtnSub);
		this._mapManager.appearDispRange(
			this._monsterDatas[(int)obj.Data].range(1),
			this._iconFullPos
		);
	}

	/// <summary>
	/// Undoes _pressBtnSub: the slot returns to label 0 and press mode, and the range display is
	/// hidden.
	/// </summary>
	private	void _revertButton (UIButton inButton)
	{
		this._statusWindows[(int)inButton.Data].changeLabel(
			this._monsterDatas[(int)inButton.Data].unitType,
			0
		);
		inButton.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
		inButton.SetValueChangedDelegate(_pressBtnSub);
		this._mapManager.releaseDispRange();
	}

	/// <summary>
	/// Confirms the slot held in obj.Data, and _isEnd stops a second confirm or a delete from also
	/// running.
	/// </summary>
	private	void _pushBtnSub (IUIObject obj)
	{
		if (this._isEnd) return;
		this._isEnd = true;
		GameObject.Destroy(this.btnDelete.gameObject);
		for (var i = 0; i < this._selectedIcon.masterIds.Length; i++) {
			this._subBtns[i].RemoveValueChangedDelegate(_pushBtnSub);
		}
		this.btnSubReturn.RemoveValueChangedDelegate(delegate(IUIObject o) { this._pushBtnSubReturn(); });
		this.StartCoroutine(this._decisionChara((int)obj.Data));
	}

	/// <summary>
	/// Cost is deducted only after the exit animation finishes. For example, cost 120 with a slot
	/// costing 50 leaves 70.
	/// </summary>
	private	IEnumerator _decisionChara (int selectId)
	{
		yield return StartCoroutine(this._deleteSub(selectId));
		UserData.cost -= this._selectedIcon.getCost(selectId);
		this._mapManager.setSelectUnit(this._selectedIcon.masterIds[selectId]);
		this.StartCoroutine(this._endOfIcon());
	}

	/// <summary>
	/// With selectId -1 no slot matches, so every sub button fades out and the return button
	/// blinks. With a real slot, that slot blinks and the return button slides away.
	/// </summary>
	private	IEnumerator _deleteSub (int selectId)
	{
		if (this._subObject == null) yield break;
		for (var i = 0; i < this._selectedIcon.masterIds.Length; i++) {
			if (i == selectId) {
				if (this._subBtns != null) this.StartCoroutine(this._blinkObject(this._subBtns[i].gameObject));
			} else {
				if (this._subBtns != null) this.StartCoroutine(this._fadeOutObject(this._subBtns[i].gameObject, -this._selectedIcon.subPos[i]));
			}
		}

		if (selectId == -1) {
			this.StartCoroutine(this._blinkObject(this.btnSubReturn.gameObject));
		} else {
			this.StartCoroutine(this._fadeOutObject(this.btnSubReturn.gameObject, -this.returnPos));
		}
		yield return new WaitForSeconds(this.iconDeleteTime);
		// Destroying the parent also removes every sub button along with its cost label and status
		// window.
		Destroy(this._subObject);
	}

	private	void _pushBtnSubReturn ()
	{
		this.StartCoroutine(this._returnMain());
	}

	private IEnumerator _returnMain ()
	{
		yield return StartCoroutine(this._deleteSub(-1));
	}

	/// <summary>
	/// This is not an iterator: both animations start at once, and the empty enumerator lets any
	/// caller's StartCoroutine finish immediately.
	/// </summary>
	private	IEnumerator _fadeInObject (GameObject go, Vector3 startPos, Vector3 endPos)
	{
		this.StartCoroutine (this._anim.FadeIn(go, this.iconMoveTime));
		this.StartCoroutine (this._anim.SimpleMove(go.transform, this.iconMoveTime, startPos, endPos));
		return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}

	/// <summary>
	/// Slides by diffDist, waits for the fade, then hides the object. The null check covers an
	/// object destroyed during the fade.
	/// </summary>
	private	IEnumerator _fadeOutObject (GameObject go, Vector3 diffDist)
	{
		this.StartCoroutine(this._anim.DiffMove(go.transform, this.iconMoveTime, diffDist));
		yield return StartCoroutine (this._anim.FadeOut (go, this.iconDeleteTime) );
		if (go != null) go.SetActive(false);
	}

	/// <summary>
	/// Toggles the object iconBlinkNum times with half-steps of iconBlinkTime, and ends hidden. For
	/// example, 3 blinks at 0.1 s take 0.6 s.
	/// </summary>
	private	IEnumerator _blinkObject (GameObject go)
	{
		for (var i = 0; i < this.iconBlinkNum; i++) {
			if (go == null) yield break;
			go.SetActive(false);
			yield return new WaitForSeconds(this.iconBlinkTime);
			if (go == null) yield break;
			go.SetActive(true);
			yield return new WaitForSeconds(this.iconBlinkTime);
		}
		if (go != null) go.SetActive(false);
	}

	/// <summary>
	/// Final step of the delete and confirm paths: it fades the whole menu, restores map touches,
	/// clears the range display and destroys this object.
	/// </summary>
	private	IEnumerator _endOfIcon ()
	{
		this._mapManager.touchManager.SetTouchFlag(false);
		yield return StartCoroutine(this._anim.FadeOut(this.gameObject, this.iconDeleteTime));
		this._mapManager.touchManager.SetTouchFlag(true);
		this._mapManager.releaseDispRange();
		Destroy(this.gameObject);
	}

	public void setMapManager (MapManager inMapManager)
	{
		this._mapManager = inMapManager;
	}

	public void setFullPos (Vector3 inFullPos)
	{
		this._iconFullPos = inFullPos;
	}
	
}
