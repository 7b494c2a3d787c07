/*
 * Runs a unit formation popup: a horizontal scroll list of eight unit cards, plus two rows of four
 * deck slots, row A above row B, that units are dragged into. Start loads both decks from
 * CommonData and starts two coroutines: one builds the cards, the slot markers and the saved deck
 * characters, the other sways two hand sprites. Each frame, Update rescales the cards that sit
 * inside a fixed world-x band and handles the mouse. Pressing a card's Go sprite or a placed
 * character starts a drag; on release the character snaps into the slot under it or is discarded.
 * The return button writes both decks back to CommonData, saves them and closes the window.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopUpUnitManager : MonoBehaviour {

	public GameObject ItemContainer_;

	public UIScrollList uiItemScrollList_;
	public PackedSprite UnitBase_;
	public PackedSprite UnitChara_;
	public PackedSprite UnitIconAttack_;
	public PackedSprite UnitLv_;
	public PackedSprite UnitLevelNum_;
	public PackedSprite UnitLevelMax_;
	public PackedSprite UnitNameBallon_;
	public PackedSprite UnitGo_;
	public PackedSprite DeckA_;
	public PackedSprite DeckB_;
	public SpriteText UnitText;
	public GameObject UIList_;
	public GameObject NumDot_;
	public GameObject DeckCol_;

	public PackedSprite UnitNumDot_;
	public PackedSprite UnitNumCurrent_;

	public GameObject Formation_chara_;
	public GameObject UnitLeftHand_;
	public GameObject UnitRightHand_;

	public UIButton btnReturn;
	
	private AnimeManager _anim;
	
	/// <summary>
	/// Character object being dragged. Update, GoOnMouseDown, CharaOnMouseDown and CharaOnMouseUp
	/// all share it through this field.
	/// </summary>
	private GameObject formation_chara;
	private GameObject[] _listItemContainer;
	
	/// <summary>
	/// World x of the first card when ChangePicPosScale last ran. A different value means the list
	/// has scrolled.
	/// </summary>
	private float _oldPosX;
	/// <summary>
	/// Contents of deck A, indexes 0 to 3 from left to right. Each entry is the unit number placed
	/// there, or -1 when the slot is empty. Start replaces this initial array with the one
	/// CommonData holds.
	/// </summary>
	private int[] _DeckANum = new int[] {-1, -1, -1, -1};
	/// <summary>
	/// Same layout for deck B, the lower row.
	/// </summary>
	private int[] _DeckBNum = new int[] {-1, -1, -1, -1};
	/// <summary>
	/// Unit number of the dragged character. It is kept so that a release in a later frame can find
	/// the character again by name.
	/// </summary>
	private int _currentid;
	
	/// <summary>
	/// Set when a drag starts. Update handles a mouse release only while this is true.
	/// </summary>
	private bool IsMouseDownDeck;
	
	private CommonData _commonData;
	
	// ---------------------------------
	public void Start()
	{
		_anim = AnimeManager.GetInstance();
		_commonData = new CommonData();
		
		_DeckANum = _commonData.DeckA;
		_DeckBNum = _commonData.DeckB;
		// A coroutine runs synchronously up to its first yield, so the cards and
		// _listItemContainer already exist when the first Update calls ChangePicPosScale.
		StartCoroutine(InstantiateItemPic());
		StartCoroutine(_moveHands());
	}

	// ---------------------------------
	public void Update()
	{
		ChangePicPosScale();
		_updateMoveHands();
		
		RaycastHit hit;
		Ray ray  =        Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Input.GetMouseButtonDown(0))
		{
			if (Physics.Raycast(ray, out hit))
			{
				// Object names hold a kind and a number joined by an underscore. For example,
				// "UnitGo_3" splits into "UnitGo" and "3" and pulls unit 3 out of the list, while
				// "Character_5" picks up the placed character for unit 5.
				string[] itemname=hit.transform.name.Split('_');
				if(itemname[0] == "UnitGo")
					GoOnMouseDown(itemname[1]);
				else if(itemname[0] == "Character")
				{
					formation_chara=GameObject.Find("Character_" + itemname[1]);
					_currentid=Convert.ToInt32(itemname[1]);

					StartCoroutine(CharaOnMouseDown());
				}
			}
		}
       	else if (Input.GetMouseButtonUp(0) && IsMouseDownDeck == true)
       	{
       		// Looks up the dragged character again by the stored number before deciding where it
       		// lands.
       		formation_chara=GameObject.Find("Character_" + _currentid.ToString());
       		CharaOnMouseUp(_currentid);
       	}
	}

	// ---------------------------------
	public void GoOnMouseDown(string hitGoNum)
	{
		GameObject chara;
		chara =GameObject.Find("Character_" + hitGoNum);
		
		// Keeps one character object per unit number. A new one is made only when no "Character_n"
		// is found; otherwise the existing one is reused and moved.
		if(chara==null)
		{
			GameObject popup;
			popup =GameObject.Find("_PopupUnitWindow(Clone)");
			
			formation_chara = (GameObject)Instantiate(Formation_chara_, Vector3.zero, Quaternion.identity);
			formation_chara.name = "Character_" + hitGoNum;
			formation_chara.transform.parent = popup.transform;
			// Lays units out two per row. For example, unit 3 gives x = -136 + 1*150 = 14 and y =
			// 77 - 1*138 = -61. The lines below then replace x and y with the pointer position.
			formation_chara.transform.localPosition = new Vector3(-136 + (Convert.ToInt32(hitGoNum)%2)*150, 77-((Convert.ToInt32(hitGoNum)/2)*138), -40);
			formation_chara.gameObject.layer = this.gameObject.layer;
			PackedSpriteManager packedSpriteManager;
			packedSpriteManager = (PackedSpriteManager)formation_chara.GetComponent("PackedSpriteManager");
			// The frame index selects the unit's picture, using the same numbering the list cards
			// pass to SetAnim.
			packedSpriteManager.SetAnim(0,Convert.ToInt32(hitGoNum));
			
		}
		else
			formation_chara=GameObject.Find("Character_" + hitGoNum);
		
		_currentid=Convert.ToInt32(hitGoNum);
		
		// Moves the character under the pointer in world x and y, so the drag begins with the
		// pointer over it.
		float mouseWorldCoord = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		Vector3 tmpPos = formation_chara.transform.position;
		tmpPos.x = mouseWorldCoord;
		formation_chara.transform.position = tmpPos;
		mouseWorldCoord = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
		tmpPos = formation_chara.transform.position;
		tmpPos.y = mouseWorldCoord;
		formation_chara.transform.position = tmpPos;
		
		// Local z returns to -40, the depth every placed character uses.
		tmpPos = formation_chara.transform.localPosition;
		tmpPos.z = -40;
		formation_chara.transform.localPosition = tmpPos;
		
		StartCoroutine(CharaOnMouseDown());
	}

	// ---------------------------------
	public IEnumerator CharaOnMouseDown()
	{
		IsMouseDownDeck=true;
		// The depth for the screen-to-world conversion comes from this manager's own position, not
		// from the character's.
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
	    Vector3 mScreenPosition = new Vector3(Input.mousePosition.x,Input.mousePosition.y, screenPosition.z);
	    // This offset keeps the grab point fixed under the pointer, so the character does not jump
	    // when the drag begins.
	    Vector3 offset = formation_chara.transform.position - Camera.main.ScreenToWorldPoint(mScreenPosition);
		// Follows the pointer once per frame until the button is released. The release itself is
		// handled in Update.
		while(Input.GetMouseButton(0))
		{
			mScreenPosition = new Vector3(Input.mousePosition.x,Input.mousePosition.y,screenPosition.z);
        	formation_chara.transform.position =  offset + Camera.main.ScreenToWorldPoint(mScreenPosition);
			yield return new WaitForEndOfFrame();
		}
	}

	// ---------------------------------
	public void CharaOnMouseUp(int CharaNum)
	{
		// The drop position is in the popup's local space, the same space the slot rectangles
		// below use.
		float dropX = formation_chara.transform.localPosition.x;
		float dropY = formation_chara.transform.localPosition.y;

		for(int deck=0;deck<4;deck++)
		{
			// Slot deck of row A covers x from -200+150*deck to -72+150*deck and y from 154 to
			// 274. For example, a drop at (120, 200) hits deck 2 (x 100..228) and snaps to x 164,
			// y 214, the centre of that box.
			if(dropX>=-200+deck*150 && dropX<=-72+deck*150 && dropY>=154 && dropY<=274)
			{
				Vector3 currentPos;
				currentPos = formation_chara.transform.localPosition;
				currentPos.x = -136+deck*150;
				formation_chara.transform.localPosition = currentPos;
				
				Vector3 currentPosDeckA;
				currentPosDeckA = formation_chara.transform.localPosition;
				currentPosDeckA.y = 214;
				formation_chara.transform.localPosition = currentPosDeckA;
				
				// This call must run before the slot is written. It reads the old occupant from
				// _DeckANum[deck] and clears every slot this unit held before.
				CheckHasDeck(deck, 1, CharaNum);
				
				// ---------------------------------
				GameObject DeckColGo;
				// Sets this slot's marker to z -30. That also undoes CheckHasDeck setting it to
				// -1000 when the unit was dropped back onto its own slot.
				DeckColGo = GameObject.Find("DeckA_" + deck);
				
				Vector3 deckColPos;
				deckColPos = DeckColGo.transform.localPosition;
				deckColPos.z = -30;
				DeckColGo.transform.localPosition = deckColPos;
					
		        _DeckANum[deck] = CharaNum;
				// Returning here leaves IsMouseDownDeck true; only the path at the end of the
				// method sets it to false.
				return;	
			}
		}

		for(int deck=0;deck<4;deck++)
		{
			// Row B uses the same columns with y from 17 to 137 and snaps to y 77.
			if(dropX>=-200+deck*150 && dropX<=-72+deck*150 && dropY>=17 && dropY<=137)
			{
				Vector3 currentPos;
				currentPos = formation_chara.transform.localPosition;
				currentPos.x = -136+deck*150;
				formation_chara.transform.localPosition = currentPos;
				
				Vector3 currentPosDeckB;
				currentPosDeckB = formation_chara.transform.localPosition;
				currentPosDeckB.y = 77;
				formation_chara.transform.localPosition = currentPosDeckB;
				
				CheckHasDeck(deck, 2, CharaNum);
				
				// ---------------------------------
				GameObject DeckColGo;
				DeckColGo = GameObject.Find("DeckB_" + deck);
				
				Vector3 deckColPos;
				deckColPos = DeckColGo.transform.localPosition;
				deckColPos.z = -30;
				DeckColGo.transform.localPosition = deckColPos;
					
		        _DeckBNum[deck] = CharaNum;
				return;	
			}
		}
			
		// The drop missed every slot. The unit is removed from any slot it held, and its character
		// object is destroyed.
		CheckDeckColor(CharaNum);
		Destroy (formation_chara);
		IsMouseDownDeck=false;
	}

	// ---------------------------------
	private void CheckHasDeck(int deck, int deckType, int CharaNum)
	{
		// Moves CharaNum out of all its current slots. If the target slot holds another unit, that
		// unit is moved into the slot just vacated. A deckType of 1 targets row A; any other value
		// targets row B.
		string fromDeck = null;
		// DeckNum is meaningful only when fromDeck was set; if the unit sat in several slots, the
		// last one found wins.
		int DeckNum = 0;//0-3
		GameObject chara = null;
		GameObject DeckColGo = null;    
		
		// ---------------------------------
     	for(int i=0;i<4;i++)
     	{
     		// The else-if checks deck B at index i only when deck A at the same index did not
     		// match.
     		if(_DeckANum[i]==CharaNum)
     		{
     			fromDeck="DeckA";
     			DeckNum=i;
				_DeckANum[i]=-1;
				
				DeckColGo = GameObject.Find("DeckA_" + i);
				Vector3 currentPos;
				currentPos = DeckColGo.transform.localPosition;
				currentPos.z = -1000;
				DeckColGo.transform.localPosition = currentPos;
     		}
     		else if(_DeckBNum[i]==CharaNum)
     		{
     			fromDeck="DeckB";
     			DeckNum=i;
     			_DeckBNum[i]=-1;
     			
     			DeckColGo = GameObject.Find("DeckB_" + i);
				Vector3 currentPos;
				currentPos = DeckColGo.transform.localPosition;
				currentPos.z = -1000;
				DeckColGo.transform.localPosition = currentPos;
     		}
    	}	
    	// ---------------------------------
		if(deckType==1) // place to deckA
		{
			// Does nothing when the target slot is empty or already holds this unit. The
			// occupant's entry in _DeckANum[deck] is left for the caller to overwrite.
			if(_DeckANum[deck]>=0 && CharaNum!=_DeckANum[deck])
			{

				// Example: unit 5 sits in A1 and is dropped on A3, which holds unit 2. The loop
				// above cleared A1, so unit 2 moves to x -136+1*150 = 14, y 214, becomes the entry
				// in A1, and the A1 marker goes back to z -30.
				chara = GameObject.Find("Character_" + _DeckANum[deck]);
				Debug.Log(_DeckANum[deck]);
				// fromDeck tells where the vacated slot is. When it is still null, the dragged
				// unit came from the list, and the occupant's object is destroyed instead of
				// moved.
				if(fromDeck=="DeckA")
				{
					Vector3 currentPos;
					currentPos = chara.transform.localPosition;
					currentPos.x = -136 + DeckNum * 150;
					chara.transform.localPosition = currentPos;
					
					Vector3 currentPosDeckA;
					currentPosDeckA = chara.transform.localPosition;
					currentPosDeckA.y = 214;
					chara.transform.localPosition = currentPosDeckA;
					
					_DeckANum[DeckNum] = _DeckANum[deck];
					
					Vector3 deckColPos;
					deckColPos = DeckColGo.transform.localPosition;
					deckColPos.z = -30;
					DeckColGo.transform.localPosition = deckColPos;
				}
				else if(fromDeck=="DeckB")
				{
					Vector3 currentPos;
					currentPos = chara.transform.localPosition;
					currentPos.x = -136 + DeckNum * 150;
					chara.transform.localPosition = currentPos;
					
					Vector3 currentPosDeckB;
					currentPosDeckB = chara.transform.localPosition;
					currentPosDeckB.y = 77;
					chara.transform.localPosition = currentPosDeckB;

					// A unit bumped from row A lands in row B when the dragged unit came from row
					// B.
					_DeckBNum[DeckNum] = _DeckANum[deck];
					
					Vector3 deckColPos;
					deckColPos = DeckColGo.transform.localPosition;
					deckColPos.z = -30;
					DeckColGo.transform.localPosition = deckColPos;
				}
				else
					Destroy(chara);
			}
		}
		else// place to deckB
		{
			// Same handling for a row B target: the occupant moves to the vacated slot, or is
			// destroyed when there is none.
			if(_DeckBNum[deck]>=0 && CharaNum!=_DeckBNum[deck])
			{
				chara = GameObject.Find("Character_" + _DeckBNum[deck]);
				Debug.Log(_DeckBNum[deck]);
				if(fromDeck=="DeckA")
				{
					Vector3 currentPos;
					currentPos = chara.transform.localPosition;
					currentPos.x = -136 + DeckNum * 150;
					chara.transform.localPosition = currentPos;
					
					Vector3 currentPosDeckA;
					currentPosDeckA = chara.transform.localPosition;
					currentPosDeckA.y = 214;
					chara.transform.localPosition = currentPosDeckA;

					_DeckANum[DeckNum] = _DeckBNum[deck];
					
					Vector3 deckColPos;
					deckColPos = DeckColGo.transform.localPosition;
					deckColPos.z = -30;
					DeckColGo.transform.localPosition = deckColPos;
				}
				else if(fromDeck=="DeckB")
				{
					Vector3 currentPos;
					currentPos = chara.transform.localPosition;
					currentPos.x = -136 + DeckNum * 150;
					chara.transform.localPosition = currentPos;
					
					Vector3 currentPosDeckB;
					currentPosDeckB = chara.transform.localPosition;
					currentPosDeckB.y = 77;
					chara.transform.localPosition = currentPosDeckB;

					_DeckBNum[DeckNum] = _DeckBNum[deck];
					
					Vector3 deckColPos;
					deckColPos = DeckColGo.transform.localPosition;
					deckColPos.z = -30;
					DeckColGo.transform.localPosition = deckColPos;
				}
				else
					Destroy(chara);
			}
		}
	}

	// ---------------------------------
	private void CheckDeckColor(int CharaNum)
    {
		// Clears every slot in both rows that holds CharaNum and sets those markers' z to -1000,
		// the value used for an empty slot.
		int i = 0;
		GameObject DeckColGo;

		while(i<4)
		{
			if(_DeckANum[i]==CharaNum)
			{
				DeckColGo = GameObject.Find("DeckA_" + i);
				Vector3 currentPos;
				currentPos = DeckColGo.transform.localPosition;
				currentPos.z = -1000;
				DeckColGo.transform.localPosition = currentPos;
				_DeckANum[i]=-1;
			}
			if(_DeckBNum[i]==CharaNum)
			{
				DeckColGo = GameObject.Find("DeckB_" + i);
				Vector3 currentPos;
				currentPos = DeckColGo.transform.localPosition;
				currentPos.z = -1000;
				DeckColGo.transform.localPosition = currentPos;
				_DeckBNum[i]=-1;
			}
			i++;
		}
	}

	// ---------------------------------
	private IEnumerator _moveHands()
	{
		// Loops for as long as the component runs. Each pass starts DiffMove on both hands with x
		// offsets -10 and +10 and time 0.1, waits 0.1 s, starts the opposite offsets with 0.05,
		// then waits 0.4 s.
		while(true)
		{
			StartCoroutine ( _anim.DiffMove(UnitLeftHand_.transform, 0.1f, new Vector3(-10, 0, 0)));
			StartCoroutine ( _anim.DiffMove(UnitRightHand_.transform, 0.1f, new Vector3(10, 0, 0)));
			yield return new WaitForSeconds(0.1f);
			StartCoroutine ( _anim.DiffMove(UnitLeftHand_.transform, 0.05f, new Vector3(10, 0, 0)));
			StartCoroutine ( _anim.DiffMove(UnitRightHand_.transform, 0.05f, new Vector3(-10, 0, 0)));
			yield return new WaitForSeconds(0.4f);
		}
	}

	// ---------------------------------
	private void _updateMoveHands()
	{
		//set hands anim
		UnitLeftHand_.gameObject.renderer.enabled = uiItemScrollList_.ScrollPosition > 0.0625f;
		// The left hand is drawn only above 0.0625 and the right hand only below 0.9375. So at
		// scroll position 0 only the right hand shows, and at 1 only the left.
		UnitRightHand_.gameObject.renderer.enabled = uiItemScrollList_.ScrollPosition < 0.9375f;
	}

	// ---------------------------------
	private void InstantiateDeck()
	{
		GameObject popup;
		// Recreates the saved characters. GameObject.Find needs the DeckA_/DeckB_ markers to exist
		// already, which is why InstantiateItemPic calls this after creating them.
		popup =GameObject.Find("_PopupUnitWindow(Clone)");
		
		int i = 0;
		while(i<4)
		{
			if(_DeckANum[i]>=0)
			{
				GameObject chara;
				
				chara = (GameObject)Instantiate(Formation_chara_, Vector3.zero, Quaternion.identity);
				chara.name = "Character_" + _DeckANum[i];
				chara.transform.parent = popup.transform;
				// Uses the same slot centres that CharaNum snaps to in CharaOnMouseUp, so a saved
				// unit reappears where it was dropped.
				chara.transform.localPosition = new Vector3(-136 + i*150, 214, -40);
				chara.gameObject.layer = this.gameObject.layer;
				
				PackedSpriteManager packedSpriteManager;
				packedSpriteManager = (PackedSpriteManager)chara.GetComponent("PackedSpriteManager");
				packedSpriteManager.SetAnim(0, _DeckANum[i]);
				
				GameObject DeckColGo;
				DeckColGo = GameObject.Find("DeckA_" + i);
				Vector3 currentPos;
				currentPos = DeckColGo.transform.localPosition;
				currentPos.z = -30;
				DeckColGo.transform.localPosition = currentPos;
			}
			i++;
		}
		
		i=0;
		while(i<4)
		{
			if(_DeckBNum[i]>=0)
			{
				GameObject chara;
				
				chara = (GameObject)Instantiate(Formation_chara_, Vector3.zero, Quaternion.identity);
				chara.name = "Character_" + _DeckBNum[i];
				chara.transform.parent = popup.transform;
				chara.transform.localPosition = new Vector3(-136 + i*150, 77, -40);
				chara.gameObject.layer = this.gameObject.layer;
				
				PackedSpriteManager packedSpriteManager;
				packedSpriteManager = (PackedSpriteManager)chara.GetComponent("PackedSpriteManager");
				packedSpriteManager.SetAnim(0, _DeckBNum[i]);

				GameObject DeckColGo;
				DeckColGo = GameObject.Find("DeckB_" + i);
				Vector3 currentPos;
				currentPos = DeckColGo.transform.localPosition;
				currentPos.z = -30;
				DeckColGo.transform.localPosition = currentPos;
			}
			i++;
		}
	}

	// ---------------------------------
	private IEnumerator InstantiateItemPic()
	{
		// The return button's delegate calls _pushBtnReturn; the delegate's argument is ignored.
		EZValueChangedDelegate onClickPushDelegate = obj => _pushBtnReturn();	
		btnReturn.SetValueChangedDelegate(onClickPushDelegate);
			
		// Holds eight cards, one per unit number 0 to 7. ChangePicPosScale reads these entries by
		// index.
		_listItemContainer = new GameObject[8];
		
		int deckA = 0;
		while(deckA<4)
		{
			PackedSpriteManager DeckA;
			DeckA = (PackedSpriteManager)Instantiate(DeckA_, Vector3.zero, Quaternion.identity);
			DeckA.name = "DeckA_" + deckA;
			DeckA.transform.parent = DeckCol_.transform;
			// Markers sit 15 right of each slot centre (-121 vs -136) and are then moved to z
			// -1000. That is the empty-slot state CheckHasDeck and CheckDeckColor also use; z -30
			// marks a filled slot.
			DeckA.transform.localPosition = new Vector3(-121+deckA*150, 200, -30);
			DeckA.gameObject.layer = this.gameObject.layer;
			
			Vector3 currentPos;
			currentPos = DeckA.transform.localPosition;
			currentPos.z = -1000;
			DeckA.transform.localPosition = currentPos;
			
			deckA++;
		}
		
		int deckB = 0;
		while(deckB<4)
		{
			PackedSpriteManager DeckB;
			DeckB = (PackedSpriteManager)Instantiate(DeckB_, Vector3.zero, Quaternion.identity);
			DeckB.name = "DeckB_" + deckB;
			DeckB.transform.parent = DeckCol_.transform;
			// Row B markers sit at y 63, which is 14 below the row B slot centre of 77. Row A
			// markers are also 14 below their centre (200 vs 214).
			DeckB.transform.localPosition = new Vector3(-121+deckB*150, 83-20, -30);
			DeckB.gameObject.layer = this.gameObject.layer;
			
			Vector3 currentPos;
			currentPos = DeckB.transform.localPosition;
			currentPos.z = -1000;
			DeckB.transform.localPosition = currentPos;

			deckB++;
		}
		
		InstantiateDeck();
		
		int i = 0;
		while(i<8)
		{
			PackedSpriteManager UnitNumDot;
			UnitNumDot = (PackedSpriteManager)Instantiate(UnitNumDot_, Vector3.zero, Quaternion.identity);
			UnitNumDot.name = "UnitNumDot_" + i;
			UnitNumDot.transform.parent = NumDot_.transform;
			// Page dots are 35 apart starting at x -105. ChangePicPosScale places UnitNumCurrent_
			// 2 left of dot i, at z -5 instead of -3.
			UnitNumDot.transform.localPosition = new Vector3(-105 + i*35, -37, -3);
			UnitNumDot.gameObject.layer = this.gameObject.layer;

			_listItemContainer[i] = (GameObject)Instantiate(ItemContainer_, Vector3.zero, Quaternion.identity);
			_listItemContainer[i].name = "Container_" + i;

			//--- UnitBase
			PackedSpriteManager UnitBase;
			UnitBase = (PackedSpriteManager)Instantiate(UnitBase_, Vector3.zero, Quaternion.identity);
			UnitBase.name = "UnitBase_" + i;
			UnitBase.transform.parent = _listItemContainer[i].transform;
			Vector3 currentPos;
			currentPos = UnitBase.transform.localPosition;
			currentPos.z = -20;
			UnitBase.transform.localPosition = currentPos;
			UnitBase.gameObject.layer = this.gameObject.layer;
			// i%2 alternates between two base frames on neighbouring cards.
			UnitBase.SetAnim(0, i%2);

			//--- UnitChara
			PackedSpriteManager UnitChara;
			UnitChara = (PackedSpriteManager)Instantiate(UnitChara_, Vector3.zero, Quaternion.identity);
			UnitChara.name = "UnitChara_" + i;
			UnitChara.transform.parent = _listItemContainer[i].transform;
			UnitChara.transform.localPosition = new Vector3(-110, 40, -25);
			UnitChara.gameObject.layer = this.gameObject.layer;
			UnitChara.SetAnim(0, i);
			
			//--- Attack icon
			for(int attack = 0; attack < 5; attack++)
			{
				PackedSpriteManager AttackIcon;
				AttackIcon = (PackedSpriteManager)Instantiate(UnitIconAttack_, Vector3.zero, Quaternion.identity);
				AttackIcon.name = "UnitIconAttack_" + attack;
				AttackIcon.transform.parent = _listItemContainer[i].transform;
				// Five icons, 32 apart, at x -13, 19, 51, 83 and 115.
				AttackIcon.transform.localPosition = new Vector3(-13 + 32 * attack, 42, -25);
				AttackIcon.gameObject.layer = this.gameObject.layer;
			}
			//--- Level
			if(i<2) // Lv+Number
			{
				// Only cards 0 and 1 get a level label plus number frame i. Cards 2 to 7 get the
				// UnitLevelMax_ sprite instead.
				PackedSpriteManager Level;
				Level = (PackedSpriteManager)Instantiate(UnitLv_, Vector3.zero, Quaternion.identity);
				Level.name = "UnitLv_" + i;
				Level.transform.parent = _listItemContainer[i].transform;
				Level.transform.localPosition = new Vector3(-140, -20, -30);
				Level.gameObject.layer = this.gameObject.layer;
				
				PackedSpriteManager LevelNum;
				LevelNum = (PackedSpriteManager)Instantiate(UnitLevelNum_, Vector3.zero, Quaternion.identity);
				LevelNum.name = "UnitLevelNum_" + i;
				LevelNum.transform.parent = _listItemContainer[i].transform;
				LevelNum.transform.localPosition = new Vector3(-95, -20, -30);
				LevelNum.gameObject.layer = this.gameObject.layer;
				LevelNum.SetAnim(0, i);
			}
			else // Lv+MAX
			{
				PackedSpriteManager LevelMax;
				LevelMax = (PackedSpriteManager)Instantiate(UnitLevelMax_, Vector3.zero, Quaternion.identity);
				LevelMax.name = "UnitLevelMax_" + i;
				LevelMax.transform.parent = _listItemContainer[i].transform;
				LevelMax.transform.localPosition = new Vector3(-110, -20, -30);
				LevelMax.gameObject.layer = this.gameObject.layer;
			}
			//--- Name ballon
			PackedSpriteManager NameBallon;
			NameBallon = (PackedSpriteManager)Instantiate(UnitNameBallon_, Vector3.zero, Quaternion.identity);
			NameBallon.name = "UnitNameBallon_" + i;
			NameBallon.transform.parent = _listItemContainer[i].transform;
			NameBallon.transform.localPosition = new Vector3(-10, 110, -30);
			NameBallon.gameObject.layer = this.gameObject.layer;

			_createText(i);

			//--- Go
			PackedSprite UnitGo;
			UnitGo = (PackedSprite)Instantiate(UnitGo_, Vector3.zero, Quaternion.identity);
			// Update splits the name "UnitGo_i" to learn which unit to start dragging.
			UnitGo.name = "UnitGo_" + i;
			UnitGo.transform.parent = _listItemContainer[i].transform;
			UnitGo.transform.localPosition = new Vector3(100, 100, -40);
			UnitGo.gameObject.layer = this.gameObject.layer;

			//---
			uiItemScrollList_.AddItem(_listItemContainer[i]);
			
			UIListItemContainer lic;
			lic = (UIListItemContainer)_listItemContainer[i].GetComponent("UIListItemContainer");
			// Runs after all the card's children are attached, so the scan sees the whole card.
			lic.ScanChildren();
			i++;
		}
		
		// Lays out the scales once now. _oldPosX is still 0, so any first-card x other than 0
		// counts as a change.
		ChangePicPosScale();
		
		uiItemScrollList_.UpdateCamera();
		
		// Waits briefly, then sets the list's z to 0 and records the first card's x as the scroll
		// reference.
		yield return new WaitForSeconds(0.05f);
		
		Vector3 currentPosMove;
		currentPosMove = UIList_.gameObject.transform.localPosition;
		currentPosMove.z = 0;
		UIList_.gameObject.transform.localPosition = currentPosMove;
		
		_oldPosX=_listItemContainer[0].transform.position.x;
	}

	// ---------------------------------
	private void _pushBtnReturn()
	{
		Debug.Log("Return");
		// Both decks, including -1 for empty slots, go back to CommonData before Save, and then
		// the window closes.
		_commonData.DeckA = _DeckANum;
		_commonData.DeckB = _DeckBNum;
		_commonData.Save();
		
		PopupManager.GetInstance().DeleteWindow();
	}
	
	// ---------------------------------
	private void _createText(int id)
    {
		// Each card gets three texts copied from UnitText, with fixed content and names ending in
		// the card index.
		var skillText = (SpriteText)Instantiate(UnitText);
		skillText.color = Color.white;
		skillText.SetCharacterSize(30);
		skillText.text = "ATK UP (30%)";
		skillText.name = "SkillText_" + id;
		skillText.transform.parent = _listItemContainer[id].transform;
		skillText.transform.localPosition = new Vector3(50, -10, -30);
		skillText.gameObject.layer = this.gameObject.layer;
		
		var gpText = (SpriteText)Instantiate(UnitText);
		gpText.color = Color.white;
		gpText.SetCharacterSize(40);
		// The format "#,0" groups thousands with the current culture's separator. With a comma
		// separator, 99999 shows as "99,999".
		gpText.text = CommaDelimited(99999);
		gpText.name = "GpText_" + id;
		gpText.transform.parent = _listItemContainer[id].transform;
		gpText.transform.localPosition = new Vector3(20, -55, -30);
		gpText.gameObject.layer = this.gameObject.layer;
		
		var charaText = (SpriteText)Instantiate(UnitText);
		charaText.color = Color.blue;
		charaText.SetCharacterSize(26);
		charaText.text = "僵尸\0";
		charaText.name = "CharaText_" + id;
		charaText.transform.parent = _listItemContainer[id].transform;
		charaText.transform.localPosition = new Vector3(-5, 135, -30);
		charaText.gameObject.layer = this.gameObject.layer;
	}

	// ---------------------------------
	private string CommaDelimited(int inValue)
	{
		// The 0 after the comma makes a zero value print as "0" rather than an empty string.
		return String.Format("{0:#,0}", inValue);
	}

	// ---------------------------------
	private void ChangePicPosScale()
	{
		// Skips all work until the first card's world x changes, that is, until the list moves.
		if(_listItemContainer[0].transform.position.x != _oldPosX)
		{
			for(int i=0 ; i<8 ; i++)
			{	
				if(i==0)
				{
					// A card whose world x is above the lower bound and at most 611.5 is scaled to
					// 0.8 and set to y 0; any other card shrinks to 0.45 at y -25. The lower bound
					// is 346.5 for card 0 and 342.5 for the rest. For example, x 500 falls inside
					// the band.
					if(_listItemContainer[i].transform.position.x<=611.5f && _listItemContainer[i].transform.position.x>346.5f)
					{
						_listItemContainer[i].transform.localScale = new Vector3(0.8f,0.8f,0.8f);
						Vector3 currentPos;
						currentPos = _listItemContainer[i].transform.localPosition;
						currentPos.y = 0;
						_listItemContainer[i].transform.localPosition = currentPos;
						
						// The current-page marker follows the enlarged card. If several cards are
						// in the band, the last one in loop order sets its position.
						UnitNumCurrent_.transform.localPosition = new Vector3(-107+ 35 *i, -37, -5);
					}
					else
					{
						_listItemContainer[i].transform.localScale = new Vector3(0.45f,0.45f,0.45f);
						Vector3 currentPosS;
						currentPosS = _listItemContainer[i].transform.localPosition;
						currentPosS.y = -25;
						_listItemContainer[i].transform.localPosition = currentPosS;
					}
				}
				else
				{
					if(_listItemContainer[i].transform.position.x<=611.5f && _listItemContainer[i].transform.position.x>342.5f)
			        {
						_listItemContainer[i].transform.localScale = new Vector3(0.8f,0.8f,0.8f);
						Vector3 currentPos;
						currentPos = _listItemContainer[i].transform.localPosition;
						currentPos.y = 0;
						_listItemContainer[i].transform.localPosition = currentPos;
							
						UnitNumCurrent_.transform.localPosition =new Vector3(-107+ 35 *i, -37, -5);
					}
					else
					{
						_listItemContainer[i].transform.localScale = new Vector3(0.45f,0.45f,0.45f);
						Vector3 currentPosS;
						currentPosS = _listItemContainer[i].transform.localPosition;
						currentPosS.y = -25;
						_listItemContainer[i].transform.localPosition = currentPosS;
					}
				}			
			}
			// Records the new position so the rescale runs again only after further scrolling.
			_oldPosX=_listItemContainer[0].transform.position.x;
		}
	}

	// ---------------------------------
	public void Main () {
		
	}
}
