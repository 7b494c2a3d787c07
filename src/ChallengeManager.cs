/*
 * Builds and runs a challenge screen in Unity that appears before a stage is played. Start sets up
 * the animation helper and starts the _play coroutine, which locks input and waits for loading.
 * When a friend list exists, _play also resets the daily heart-send record and sorts scores. It
 * then builds the stage and wave digits, the friend ranking row, the coin and price texts and the
 * item slots, animates them in, wires up the buttons and unlocks input. Several screen states live
 * only in the z coordinate of sprites, mainly whether a friend's send check is showing and which
 * item slot sprites are in front. Pressing Play spends one heart, closes the curtain and loads the
 * TD scene.
 */
using UnityEngine;
using System.Collections;
using static Param;
using System.Collections.Generic;
using System;
using Boo.Lang.Runtime;

[System.Serializable]
public class ChallengeManager : GameMainProcessBase {
	//在ChallengeManager下生成obj
	public LHSpriteAtlas uiAtlas = null;
	//背景
	private LHSpriteAtlas _uiAtlas = null;
	//stage# child2價O定
	public ChallengeAtlasData[] stageDatas = null;
	//waveぇ
	public ChallengeAtlasData[] wavaDatas = null;
	//排名最大數值
	public ChallengeAtlasData[] rankMaxDatas = null;
	//按鈕文字提示
	public PackedSpriteManager Play_flashing = null;
	//stagewoから
	public GameObject stageTitle;
	//waveをf
	public GameObject wavaTitle;
	//PLAY
	public GameObject btnPlay = null;
	//アン型
	public GameObject btnFormation;
	//Menu
	public GameObject _UserMenuUI;
	//道具1-2-3-4
	public GameObject BtnUse_off_1;
	public GameObject BtnUse_on_1;
	public GameObject Item_off_1;
	public GameObject Item_on_1;
	public GameObject BtnUse_off_2;
	public GameObject BtnUse_on_2;
	public GameObject Item_off_2;
	public GameObject Item_on_2;
	public GameObject BtnUse_off_3;
	public GameObject BtnUse_on_3;
	public GameObject Item_off_3;
	public GameObject Item_on_3;
	public GameObject BtnUse_off_4;
	public GameObject BtnUse_on_4;
	public GameObject Item_off_4;
	public GameObject Item_on_4;
	//道具模式
	public ChallengeItemManager challengeItemManager;
	//菜?
	public GameObject menuButton;
	//文字
	public SpriteText challengeText;
	//區移
	public Vector3 menuMoveDistance;
	//移動速度
	public float menuMoveTime;
	//返回按鈕元件
	public UIButton btnBack;
	//W製アン"辨pVehicle"按鈕
	public UIButton btnSetFormation;
	//道具界面元件
	public UIButton btnTransparence_1;
	public UIButton btnTransparence_2;
	public UIButton btnTransparence_3;
	public UIButton btnTransparence_4;
	//O送心按鈕
	public UIButton btnSend;
	//O送心三角
	public PackedSprite send_check;
	public SimpleSprite userEmpty;
	public PackedSprite balloon;
	public PackedSprite ranking;
	
	//アア`
	private GameObject[] circleDatas;
	//金快顯r
	private SpriteText coinText;
	//炸弾倒水
	private SpriteText bombText;
	//iいMuや2
	private SpriteText itemMoneyText_1;
	private SpriteText itemMoneyText_2;
	private SpriteText itemMoneyText_3;
	private SpriteText itemMoneyText_4;
	//Animation
	private AnimeManager _anim = null;
	
	/// <summary>
	/// Index into UserData.FriendListScoreSort of the friend whose send button was last pressed.
	/// _changeSend sets it, and both ShowFaceBookDialog and SendHeart read it later, so it must
	/// still point at the same friend when the dialog result arrives.
	/// </summary>
	private int selectSendIndex = 0;
	
	
	/// <summary>
	/// Looks up the sub-stage master record with the key stageMainId * 100 + stageSubId, so main 3
	/// and sub 5 read record 305. This key layout assumes a sub id below 100.
	/// </summary>
	private int GetStageRealCount(int stageMainId, int stageSubId)
	{
			StageSubMaster stageSubMaster = DataBase.GetMasterData(DataBase.MasterNames.STAGE_SUB, stageMainId * 100 + stageSubId) as StageSubMaster;
			return stageSubMaster.realStageCount;
	}
	
	/// <summary>
	/// Shows the screen in a fixed order: input is locked first so no button can fire while
	/// children are still being created. Every object a later step uses must exist before that step
	/// runs.
	/// </summary>
	private IEnumerator _play()
	{
			UIManager.instance.LockInput();
			yield	return StartCoroutine(GameManager.GetInstance().WaitingForFinishLoading());
			// Scores are sorted only when a friend list exists, so _creatRanking falls back to
			// _createDefaultData when FriendListScoreSort is still null.
			if(UserData.FriendListData != null)
			{
					// The send record is kept per calendar day. When today's "yyyyMMdd" string
					// differs from the stored one, the list of friends already sent to is cleared,
					// the date is updated and the data is saved before the ranking row reads it.
					if(UserData.GetCurrentTime("yyyyMMdd") != UserData.SendFaceBookTime)
					{
						UserData.SendFaceBookID = null;
						UserData.SendFaceBookTime = UserData.GetCurrentTime("yyyyMMdd");
						UserData.Save();
					}
					yield return StartCoroutine(NetDataManager.Instance.ScoreSort());
			}			
	
			// _createChilds must run before updateWaveNumSprite, because that method positions and
			// renames the child sprites that _createChilds registers from stageDatas and
			// wavaDatas.
			_createChilds();
			_creatRanking();
			
			_createText();
			// The arguments 128 and 35 are overwritten inside updateWaveNumSprite, which reads
			// both counts from master data.
			updateWaveNumSprite(128, 35);
			//toD
			circleDatas = new GameObject[2];
			circleDatas[0] = btnFormation;
			circleDatas[1] = btnPlay;
			
			yield	return StartCoroutine(_anim.ScaleChange(circleDatas, 0.2f, new Vector3(0, 0, 0), new Vector3(1, 1, 1)));
			// The coin and bomb texts are created at z -1000 in _createText and moved to z -10
			// only here, after the scale animation has finished.
			coinText.transform.localPosition = coinText.transform.localPosition.SetZ(-10);
			bombText.transform.localPosition = bombText.transform.localPosition.SetZ(-10);
			SetDefaultItem();
			// The menu slide moves everything parented to menuButton, which includes the whole
			// ranking row built by _creatRanking and _createDefaultData.
			yield	return StartCoroutine(_anim.DiffMove(menuButton.transform, menuMoveTime, menuMoveDistance));
			
			// Buttons get their delegates only after the intro animation, so they cannot be used
			// earlier even without the input lock.
			_setButton();
			
			UIManager.instance.UnlockInput();
			
			StartCoroutine(_play_flashing());
	}
	
	/// <summary>
	/// Makes a price label for item slot 1 to 4. It reads the ITEM master at ItemIndex - 1, so slot
	/// 1 uses record 0. A price of 1500 with is_monetize 0 shows as "1,500GP". Any other
	/// is_monetize value uses the second format string. Indices outside 1 to 4 keep the position
	/// they had when instantiated.
	/// </summary>
	private SpriteText _SetItemMoneyText(int ItemIndex)
	{
			 SpriteText _itemMoneyText = (SpriteText)Instantiate(challengeText);
			 _itemMoneyText.color = new Color(30/255.0f, 30/255.0f, 30/255.0f);
			 _itemMoneyText.SetCharacterSize(37);
			 ItemMaster itemMaster = DataBase.GetMasterData(DataBase.MasterNames.ITEM, ItemIndex-1) as ItemMaster;
			if( itemMaster.is_monetize == 0)
			{
				_itemMoneyText.Text = string.Format("{0}GP", CommaDelimited(itemMaster.price));
			}else
			{
				_itemMoneyText.Text = string.Format("{0}硬币\0", CommaDelimited(itemMaster.price));
			}
			if(ItemIndex == 1)
			{
					_itemMoneyText.transform.localPosition = new Vector3(196, -146, -25);
			}else if(ItemIndex == 2)
			{
					_itemMoneyText.transform.localPosition = new Vector3(388, -143, -25);
			}else if(ItemIndex == 3)
			{
					_itemMoneyText.transform.localPosition = new Vector3(579, -140, -25);
			}else if(ItemIndex == 4)
			{
					_itemMoneyText.transform.localPosition = new Vector3(769, -136, -25);
			}
		return _itemMoneyText;
	}
	/// <summary>
	/// Refreshes the coin and bomb labels from UserData. It needs coinText and bombText to exist,
	/// so it is first called from _createText once both are created.
	/// </summary>
	public override void setCoin()
	{
			coinText.Text = UserData.coinString;
			bombText.Text = CommaDelimited(UserData.bombNum);
	}
	
	/// <summary>
	/// Both labels are placed at z -1000 here and brought to z -10 later in _play. The four item
	/// price texts are kept in fields so that _changeItem can move their z depth.
	/// </summary>
	private void _createText()
	{
			//金快A
			coinText = (SpriteText)Instantiate(challengeText);
			coinText.color = Color.black;
			coinText.name = "coinText";
			coinText.SetCharacterSize(37);
			coinText.Text = string.Empty;
			coinText.transform.parent = this.transform;
			coinText.transform.localPosition = new Vector3(870, -18, -1000);
			//炸弾
			bombText = (SpriteText)Instantiate(challengeText);
			bombText.color = Color.black;
			bombText.name = "bombText";
			bombText.SetCharacterSize(37);
			bombText.Text = string.Empty;
			bombText.transform.parent = this.transform;
			bombText.transform.localPosition = new Vector3(914, -56, -1000);
			
			setCoin();
			//金快や道具1-2-3-4
			itemMoneyText_1 = _SetItemMoneyText(1);
			itemMoneyText_2 = _SetItemMoneyText(2);
			itemMoneyText_3 = _SetItemMoneyText(3);
			itemMoneyText_4 = _SetItemMoneyText(4);

			
			
	}
	
	/// <summary>
	/// Formats with group separators and no decimals, so 1234567 becomes "1,234,567" and 0 becomes
	/// "0". The separator comes from the current culture.
	/// </summary>
	private string CommaDelimited(int inValue)
	{
		return string.Format("{0:#,0}", inValue); 
	}
	/// <summary>
	/// Builds one column per sorted friend under menuButton, 164 units apart. Friend i has its
	/// balloon at x = 123 + 164 * i, so the third friend (i = 2) sits at 451. Each column holds a
	/// balloon, a profile picture loaded by FBID, a rank marker, an optional send button with its
	/// check, the friend's name and the friend's score.
	/// </summary>
	private void _creatRanking()
	{
			if(UserData.FriendListScoreSort != null)
			{	
					//足eお
					for(int i = 0; i < UserData.FriendListScoreSort.Length; i++)
					{
							//Image
							PackedSpriteManager _Ball = (PackedSpriteManager)Instantiate(balloon, Vector3.zero, Quaternion.identity);
							_Ball.transform.parent = menuButton.transform;
							_Ball.transform.localPosition = new Vector3((123 + 164* i),-468,-5);
							_Ball.name = string.Format("Balloon_{0}", i);
						
							SimpleSprite _user = (SimpleSprite)Instantiate(userEmpty, Vector3.zero, Quaternion.identity);
							_user.transform.parent = menuButton.transform;
							_user.transform.localPosition = new Vector3((128 + 164* i),-513,-10);
							_user.name = string.Format("UserEmpty_{0}", i);
							_user.SetUVs(new Rect(0, 0, 1, 1));
							FacebookController.SetPic(UserData.FriendListScoreSort[i].FBID, _user, FacebookController.PICTYPE.MALL);
						
							//排行(>3使用x定rankMaxDatas{rankMaxDatas[0]代表一位,}
							if(i < 4)
							{
								PackedSpriteManager _userRanking= (PackedSpriteManager)Instantiate(ranking, Vector3.zero, Quaternion.identity);
								_userRanking.transform.parent = menuButton.transform;
								if(i > 0)
									_userRanking.transform.localPosition = new Vector3((189+ 164* i),-453, -10);
								else
									_userRanking.transform.localPosition = new Vector3((187+ 164* i),-453, -10);
								_userRanking.name = string.Format("UserRanking_{0}", i);
								_userRanking.SetAnim(0, i);
							}else
							{
									// Each call instantiates a new atlas and registers the same
									// rankMaxDatas children again, then repositions them from this
									// entry's SortIndex.
									_createRankingChilds();
									updateRankNumSprite(UserData.FriendListScoreSort[i].SortIndex);
							}
							
							//OH送
							if(UserData.FaceBookID != UserData.FriendListScoreSort[i].FBID)
							{
									UIButton _btnSend = (UIButton)Instantiate(btnSend, Vector3.zero, Quaternion.identity);
									_btnSend.name = string.Format("BtnSend_{0}", i);
									_btnSend.transform.parent = menuButton.transform;
									_btnSend.transform.localPosition = new Vector3((196 + 164* i),-527,-10);
									_btnSend.SetValueChangedDelegate(_changeSend);
									// The column index is stored on the button and read back in
									// _changeSend to find the matching "SendCheck" object and
									// friend.
									_btnSend.data = i;
									
									// The check's z depth records the send state: z -15 means
									// already sent today, z 0 means a heart can still be sent.
									// _changeSend tests for z == 0 and SendHeart sets z -15.
									PackedSpriteManager _sendCheck = (PackedSpriteManager)Instantiate(send_check, Vector3.zero, Quaternion.identity);
									_sendCheck.transform.parent = menuButton.transform;
									_sendCheck.transform.localPosition = new Vector3((203 + 164* i),-529, -15);
									_sendCheck.name = string.Format("SendCheck{0}", i);
									if(UserData.SendFaceBookID != null)
									{
											//已送挨
											if(Array.IndexOf(UserData.SendFaceBookID, UserData.FriendListScoreSort[i].FBID) >=0)
											{
													LHDebug.Log("Already send");
													_sendCheck.transform.localPosition = _sendCheck.transform.localPosition.SetZ(-15);
											}else
											{
													_sendCheck.transform.localPosition = _sendCheck.transform.localPosition.SetZ(0);
											}
									}else
									{
										_sendCheck.transform.localPosition = _sendCheck.transform.localPosition.SetZ(0);
									}
							}
							//名字
							SpriteText _friendNameTitle = (SpriteText)Instantiate(challengeText);
							_friendNameTitle.multiline = false;
							// The name is kept to one line with a maximum width of 140 so that
							// long names stay inside their column.
							_friendNameTitle.maxWidth = 140;
							_friendNameTitle.color = Color.black;
							_friendNameTitle.name = string.Format("friendNameTitle_{0}",i);
							_friendNameTitle.SetCharacterSize(32);
							_friendNameTitle.Text = FaceBookData.GetFaceBookName(UserData.FriendListScoreSort[i].FBID);
							_friendNameTitle.transform.parent = menuButton.transform;
							_friendNameTitle.transform.localPosition = new Vector3((202+164* i),-483,-10);
							//分
							SpriteText _friendMoneyTitle = (SpriteText)Instantiate(challengeText);
							_friendMoneyTitle.color = Color.black;
							_friendMoneyTitle.name = string.Format("friendMoneyTitle_{0}",i);
							_friendMoneyTitle.SetCharacterSize(34);
							// The friend's score is converted to int before formatting, so a value
							// outside the int range throws here.
							_friendMoneyTitle.Text = CommaDelimited(Convert.ToInt32(UserData.FriendListScoreSort[i].CurrentStageScore));
							_friendMoneyTitle.transform.parent = menuButton.transform;
							_friendMoneyTitle.transform.localPosition = new Vector3((203+164* i),-574,-10);
					}	
			}else
			{
					LHDebug.Log("CreateDefaultData");
					_createDefaultData();
			}
	}
	
	/// <summary>
	/// Builds a single column in slot 0 when there is no friend list. It uses a fixed name and the
	/// player's best score for the selected stage and sub-stage. It has no send button because
	/// there is no friend to send to.
	/// </summary>
	private void _createDefaultData()
	{
				//Image
				PackedSpriteManager _Ball = (PackedSpriteManager)Instantiate(balloon, Vector3.zero, Quaternion.identity);
				_Ball.transform.parent = menuButton.transform;
				_Ball.transform.localPosition = new Vector3((123),-468,-5);
				_Ball.name = "BalloonDefault";
				
				SimpleSprite _user = (SimpleSprite)Instantiate(userEmpty, Vector3.zero, Quaternion.identity);
				_user.transform.parent = menuButton.transform;
				_user.transform.localPosition = new Vector3((128),-513,-10);
				_user.SetUVs(new Rect(0, 0, 1, 1));
				_user.name = "UserEmptyDefault";
				
				//排行(>3使用x定rankMaxDatas{rankMaxDatas[0]代表一位,}
				{
						PackedSpriteManager _userRanking= (PackedSpriteManager)Instantiate(ranking, Vector3.zero, Quaternion.identity);
						_userRanking.transform.parent = menuButton.transform;
						_userRanking.transform.localPosition = new Vector3((187),-453, -10);
						_userRanking.name = "UserRankingDefault";
						// Rank frame 0 is the same frame given to the first entry of a real
						// ranking.
						_userRanking.SetAnim(0, 0);
				}
					
				//名字
				SpriteText _friendNameTitle = (SpriteText)Instantiate(challengeText);
				_friendNameTitle.multiline = false;
				_friendNameTitle.maxWidth = 140;
				_friendNameTitle.color = Color.black;
				_friendNameTitle.name = "friendNameTitleDefault";
				_friendNameTitle.SetCharacterSize(32);
				_friendNameTitle.Text = "Holy";
				_friendNameTitle.transform.parent = menuButton.transform;
				_friendNameTitle.transform.localPosition = new Vector3((202),-483,-10);
				//分
				SpriteText _friendMoneyTitle = (SpriteText)Instantiate(challengeText);
				_friendMoneyTitle.color = Color.black;
				_friendMoneyTitle.name = "friendMoneyTitleDefault";
				_friendMoneyTitle.SetCharacterSize(34);
				_friendMoneyTitle.Text = CommaDelimited(UserData.GetMaxScore(UserData.selectStageMainId, UserData.selectStageSubId));
				_friendMoneyTitle.transform.parent = menuButton.transform;
				_friendMoneyTitle.transform.localPosition = new Vector3((203),-574,-10);
	}
	
	//在ChallengeManager下生成obj
	private void _createChilds()
	{
			_uiAtlas = (LHSpriteAtlas)Instantiate(uiAtlas);
			_uiAtlas.transform.parent = this.transform;
			_uiAtlas.transform.localPosition = new Vector3(0, 0, -5);
	
			_addChilds(stageDatas);
	
			_addChilds(wavaDatas);
	
	
			_uiAtlas.isEnabled = true;
	}
		
	/// <summary>
	/// Atlas for the rank digits. It goes under menuButton with the rest of the row, so the menu
	/// slide moves it too.
	/// </summary>
	private void _createRankingChilds()
	{
			// Overwrites _uiAtlas, so any later _addChilds call registers its children with this
			// ranking atlas rather than the one made in _createChilds.
			_uiAtlas = (LHSpriteAtlas)Instantiate(uiAtlas);
			_uiAtlas.transform.parent = menuButton.transform;
			_uiAtlas.transform.localPosition = new Vector3(0, 0, -10);
			_addChilds(rankMaxDatas);
			_uiAtlas.isEnabled = true;
	}
	
	
	/// <summary>
	/// Creates the child for each entry and registers it with whichever atlas _uiAtlas currently
	/// points to. _uiAtlas must therefore be set before this runs.
	/// </summary>
	private void _addChilds(ChallengeAtlasData[] inSpriteDatas)
	{
		foreach(ChallengeAtlasData _atlasDatas in inSpriteDatas)
		{
			_atlasDatas.CreateChild();
			_uiAtlas.setChild(_atlasDatas.child);
		}
	}
	
	
	//道具模式
	private void _setButton()
	{
		// Item buttons 1 to 4 map to _changeItem_1 to _changeItem_4. The play button's UIButton is
		// fetched from its GameObject because btnPlay is stored as a GameObject.
		btnBack.SetValueChangedDelegate(obj => _pushBtnBack());
		btnSetFormation.SetValueChangedDelegate(obj => _pushBtnFormation());
		((UIButton)btnPlay.GetComponent(typeof(UIButton))).SetValueChangedDelegate(obj => _pushBtnPlay());
		btnTransparence_1.SetValueChangedDelegate(obj => _changeItem_1());
		btnTransparence_2.SetValueChangedDelegate(obj => _changeItem_2());
		btnTransparence_3.SetValueChangedDelegate(obj => _changeItem_3());
		btnTransparence_4.SetValueChangedDelegate(obj => _changeItem_4());
	}
	
	/// <summary>
	/// Reads the column index from the button's data and opens the send dialog only when that
	/// column's check is still at z 0, meaning nothing was sent to that friend today.
	/// </summary>
	private void _changeSend(IUIObject inObj)
	{
			UIButton _btn = (UIButton)inObj;
			selectSendIndex = int.Parse(_btn.data.ToString());
	
			var target = GameObject.Find("SendCheck"+selectSendIndex);
			if(target.transform.localPosition.z == 0)
			{
					ShowFaceBookDialog();
			}		
	}
	/// <summary>
	/// Called with the URL returned by the dialog. When the URL has no "error_code", it sends the
	/// heart through NetDataManager and adds the friend to today's send list. It then moves the
	/// check to z -15 so that pressing the same button again does nothing.
	/// </summary>
	protected override IEnumerator SendHeart(string url) {
		
		if (url.IndexOf("error_code") == -1) {
			yield return StartCoroutine(NetDataManager.Instance.HeartSend(UserData.FriendListScoreSort[selectSendIndex].FBID));
			UserData.AddSendFaceBookId(UserData.FriendListScoreSort[selectSendIndex].FBID);
			var  checksend = GameObject.Find("SendCheck"+selectSendIndex);
			checksend.transform.localPosition = checksend.transform.localPosition.SetZ(-15);
		}
	}
	private void ShowFaceBookDialog()
	{
		FacebookController.RequestDialog(UserData.FriendListScoreSort[selectSendIndex].FBID);
	}
	
	/// <summary>
	/// Marks an item slot as active using the same 0-based slot numbers as _changeItem.
	/// </summary>
	public override void _setItem(int ItemIndex)
	{
			_changeItem(ItemIndex, true);
	}
	
	/// <summary>
	/// Switches slot 0 to 3 between two looks by swapping the z depths of its off and on sprites
	/// and of its price text. When changeResult is true, the price text moves to z 0 instead of
	/// -25. Indices outside 0 to 3 change nothing.
	/// </summary>
	private void _changeItem(int ItemIndex, bool changeResult)
	{
			
			if(ItemIndex == 0)
			{
					if(changeResult)
					{
							BtnUse_off_1.transform.localPosition = BtnUse_off_1.transform.localPosition.SetZ(50);
							BtnUse_on_1.transform.localPosition = BtnUse_on_1.transform.localPosition.SetZ(-10);
							Item_off_1.transform.localPosition = Item_off_1.transform.localPosition.SetZ(0);
							Item_on_1.transform.localPosition = Item_on_1.transform.localPosition.SetZ(-5);
							itemMoneyText_1.transform.localPosition = itemMoneyText_1.transform.localPosition.SetZ(0);
					}else
					{
							BtnUse_off_1.transform.localPosition = BtnUse_off_1.transform.localPosition.SetZ(-10);
							BtnUse_on_1.transform.localPosition = BtnUse_on_1.transform.localPosition.SetZ(50);
							Item_off_1.transform.localPosition = Item_off_1.transform.localPosition.SetZ(-5);
							Item_on_1.transform.localPosition = Item_on_1.transform.localPosition.SetZ(0);
							itemMoneyText_1.transform.localPosition = itemMoneyText_1.transform.localPosition.SetZ(-25);
					}
			}else if(ItemIndex == 1)
			{
					if(changeResult)
					{
							BtnUse_off_2.transform.localPosition = BtnUse_off_2.transform.localPosition.SetZ(50);
							BtnUse_on_2.transform.localPosition = BtnUse_on_2.transform.localPosition.SetZ(-10);
							Item_off_2.transform.localPosition = Item_off_2.transform.localPosition.SetZ(0);
							Item_on_2.transform.localPosition = Item_on_2.transform.localPosition.SetZ(-5);
							itemMoneyText_2.transform.localPosition = itemMoneyText_2.transform.localPosition.SetZ(0);
					}else
					{
							BtnUse_off_2.transform.localPosition = BtnUse_off_2.transform.localPosition.SetZ(-10);
							BtnUse_on_2.transform.localPosition = BtnUse_on_2.transform.localPosition.SetZ(50);
							Item_off_2.transform.localPosition = Item_off_2.transform.localPosition.SetZ(-5);
							Item_on_2.transform.localPosition = Item_on_2.transform.localPosition.SetZ(0);
							itemMoneyText_2.transform.localPosition = itemMoneyText_2.transform.localPosition.SetZ(-25);
					}
			}else if(ItemIndex == 2)
			{
					if(changeResult)
					{
							BtnUse_off_3.transform.localPosition = BtnUse_off_3.transform.localPosition.SetZ(50);
							BtnUse_on_3.transform.localPosition = BtnUse_on_3.transform.localPosition.SetZ(-10);
							Item_off_3.transform.localPosition = Item_off_3.transform.localPosition.SetZ(0);
							Item_on_3.transform.localPosition = Item_on_3.transform.localPosition.SetZ(-5);
							itemMoneyText_3.transform.localPosition = itemMoneyText_3.transform.localPosition.SetZ(0);
					}else
					{
							BtnUse_off_3.transform.localPosition = BtnUse_off_3.transform.localPosition.SetZ(-10);
							BtnUse_on_3.transform.localPosition = BtnUse_on_3.transform.localPosition.SetZ(50);
							Item_off_3.transform.localPosition = Item_off_3.transform.localPosition.SetZ(-5);
							Item_on_3.transform.localPosition = Item_on_3.transform.localPosition.SetZ(0);
							itemMoneyText_3.transform.localPosition = itemMoneyText_3.transform.localPosition.SetZ(-25);
					}
			}else if(ItemIndex == 3)
			{
					if(changeResult)
					{
							BtnUse_off_4.transform.localPosition = BtnUse_off_4.transform.localPosition.SetZ(0);
							BtnUse_on_4.transform.localPosition = BtnUse_on_4.transform.localPosition.SetZ(-10);
							Item_off_4.transform.localPosition = Item_off_4.transform.localPosition.SetZ(0);
							Item_on_4.transform.localPosition = Item_on_4.transform.localPosition.SetZ(-5);
							itemMoneyText_4.transform.localPosition = itemMoneyText_4.transform.localPosition.SetZ(0);
					}else
					{
							BtnUse_off_4.transform.localPosition = BtnUse_off_4.transform.localPosition.SetZ(-10);
							BtnUse_on_4.transform.localPosition = BtnUse_on_4.transform.localPosition.SetZ(0);
							Item_off_4.transform.localPosition = Item_off_4.transform.localPosition.SetZ(-5);
							Item_on_4.transform.localPosition = Item_on_4.transform.localPosition.SetZ(0);
							itemMoneyText_4.transform.localPosition = itemMoneyText_4.transform.localPosition.SetZ(-25);
					}
			}
	}
	/// <summary>
	/// At start, slots 0 and 1 are shown as active when the player already owns HEAL_UP or FREEZE.
	/// Slots 2 and 3 are both shown as active when at least one bomb is owned.
	/// </summary>
	private void SetDefaultItem()
	{
			if(ItemManager.HasItem(Items.HEAL_UP))
			{
				_changeItem(0, true);
			}
			if(ItemManager.HasItem(Items.FREEZE))
			{
				_changeItem(1, true);
			}
			if(UserData.bombNum > 0)
			{
					_changeItem(2, true);
					_changeItem(3, true);
			}
	}
	
	/// <summary>
	/// Opens the item window for slot 0 only when HEAL_UP is not owned yet, so pressing an active
	/// slot does nothing.
	/// </summary>
	private void _changeItem_1()
	{
			if(ItemManager.HasItem(Items.HEAL_UP) != true)
			{
					challengeItemManager.setItemIcon(0);
			}
	}
	
	private void _changeItem_2()
	{
			if(ItemManager.HasItem(Items.FREEZE) != true)
			{
					challengeItemManager.setItemIcon(1);
			}
	}
	
	/// <summary>
	/// Slots 2 and 3 always open the item window, whatever the bomb count.
	/// </summary>
	private void _changeItem_3()
	{
			challengeItemManager.setItemIcon(2);
	}
	private void _changeItem_4()
	{
			challengeItemManager.setItemIcon(3);
	}
	
	/// <summary>
	/// Input is locked before the coroutine starts and unlocked on both of its exit paths.
	/// </summary>
	private void _pushBtnPlay()
	{
			//督ク`
			UIManager.instance.LockInput();
			StartCoroutine(_changeTDScene());
	}
	
	/// <summary>
	/// With no hearts left, it shows item window 4, unlocks input and stays on the screen.
	/// </summary>
	private IEnumerator _changeTDScene()
	{
			if(UserData.heartNum <= 0)
			{
					challengeItemManager.setItemIcon(4);
					UIManager.instance.UnlockInput();
					yield break;
			}
			// When the count is 5 or more before spending, the current time is stored in heartTime
			// before the decrement.
			if(UserData.heartNum >= 5)
				UserData.heartTime = UserData.GetCurrentTime();
				
			((UIButton)(btnPlay.GetComponent(typeof(UIButton)))).SetValueChangedDelegate(null);
			yield return StartCoroutine(CurtainManager.GetInstance().closeCurtain());
			// The heart is spent only after the curtain has closed and is saved right away. A
			// count of 1 becomes 0, so the next attempt stops at the check above.
			UserData.heartNum--;
			UserData.Save();
			
			UIManager.instance.UnlockInput();
			StartCoroutine(SceneLoadManager.GetInstance().ChangeScene("TD"));
	}
	
	private void _pushBtnBack()
	{
			StartCoroutine(SceneLoadManager.GetInstance().ChangeScene("GameMap"));
	}
	
	private void _pushBtnFormation()
	{
			PopupManager.GetInstance().SetUnitWindow(null);
	}
	
	/// <summary>
	/// Shows a two-digit rank through rankMaxDatas, with [0] holding the ones digit and [1] the
	/// tens digit. For rank 12, the tens digit is 1 and the ones digit is 2, and both are placed.
	/// For rank 7, the tens sprite is moved to (-1000, 1000) so that only "ranking_7" shows. Ranks
	/// of 100 or more give a tens value above 9.
	/// </summary>
	void updateRankNumSprite(int rankMaxNum)
	{
		if(rankMaxNum < 10 )
		{
			rankMaxDatas[0].child.position = new Vector3(858f, -473f, -10f);
			rankMaxDatas[1].child.position = new Vector3(-1000f, 1000f, 0f);
		}else
		{
			rankMaxDatas[0].child.position = new Vector3(873f, -473f, -10f);
			rankMaxDatas[1].child.position = new Vector3(848f, -473f, -10f);
		}

		int tensDigit = rankMaxNum/10;
		int onesDigit = rankMaxNum - tensDigit * 10;
		rankMaxDatas[0].child.spriteName = string.Format("ranking_{0}", onesDigit);
		rankMaxDatas[1].child.spriteName = string.Format("ranking_{0}", tensDigit);
	}
	
	/// <summary>
	/// Positions and names the stage and wave digit sprites. The stage count comes from the
	/// sub-stage master and the wave count from the main-stage master, whatever the arguments were.
	/// stageDatas holds ones, tens and hundreds at indices 0, 1 and 2. Unused digits are moved to
	/// (-1000, 1000), and the title is shifted left as digits are added.
	/// </summary>
	void updateWaveNumSprite(int stageMaxNum, int waveMaxNum)
	{
			stageMaxNum = GetStageRealCount(UserData.selectStageMainId, UserData.selectStageSubId);
			
		//寒(Stage######)
		{
			//handle digit.
		    int hundredsDigit = stageMaxNum/100;
		    int tensDigit = stageMaxNum/10 - hundredsDigit * 10;
		    int onesDigit = stageMaxNum - hundredsDigit * 100 - tensDigit * 10;	
			
			int stageMainId = UserData.selectStageMainId;
			
			StageMaster stageMaster = null;
			
			stageMaster = DataBase.GetMasterData(DataBase.MasterNames.STAGE_MAIN,stageMainId) as StageMaster;
			
			waveMaxNum = stageMaster.waveNum;
			
			if(stageMaxNum < 10)
			{
				stageDatas[0].child.position = new Vector3(579, -54f, -5f);
				stageDatas[1].child.position = new Vector3(-1000f, 1000f, 0f);
				stageDatas[2].child.position = new Vector3(-1000f, 1000f, 0);
				
				stageTitle.transform.localPosition = stageTitle.transform.localPosition.SetX(386);
				stageTitle.transform.localPosition = stageTitle.transform.localPosition.SetZ(-5);
			}else if(stageMaxNum > 9 && stageMaxNum < 100)
			{
				stageDatas[0].child.position = new Vector3(593, -54f, -5f);
				stageDatas[1].child.position = new Vector3(564, -54f, -5f);
				stageDatas[2].child.position = new Vector3(-1000f, 1000f, 0);
				stageTitle.transform.localPosition = stageTitle.transform.localPosition.SetX(372);
				stageTitle.transform.localPosition = stageTitle.transform.localPosition.SetZ(-5);
			}else
			{
				stageDatas[0].child.position = new Vector3(608, -54f, -5f);
				stageDatas[1].child.position = new Vector3(579, -54f, -5f);
				stageDatas[2].child.position = new Vector3(550, -54f, -5f);
				stageTitle.transform.localPosition = stageTitle.transform.localPosition.SetX(357);
				stageTitle.transform.localPosition = stageTitle.transform.localPosition.SetZ(-5);
			}
			
			stageDatas[0].child.spriteName = string.Format("stage_{0}", onesDigit);
			stageDatas[1].child.spriteName = string.Format("stage_{0}", tensDigit);
			stageDatas[2].child.spriteName = string.Format("stage_{0}", hundredsDigit);
		}
		//wave(2Digit)
		{
			// Wave counts of 100 or more match neither branch, so their digit and title positions
			// are left as they were. Only the two sprite names below are still set.
			if(waveMaxNum < 10)
			{
				wavaDatas[0].child.position = new Vector3(426, -96, -5f);
				wavaDatas[1].child.position = new Vector3(-1000f, 1000f, 0);
				wavaTitle.transform.localPosition = wavaTitle.transform.localPosition.SetX(454);
				wavaTitle.transform.localPosition = wavaTitle.transform.localPosition.SetZ(-5);
			}else if(waveMaxNum > 9 && waveMaxNum < 100)
			{
				wavaDatas[0].child.position = new Vector3(441, -96, -5f);
				wavaDatas[1].child.position = new Vector3(412, -96, -5f);
				
				wavaTitle.transform.localPosition = wavaTitle.transform.localPosition.SetX(468);
				wavaTitle.transform.localPosition = wavaTitle.transform.localPosition.SetZ(-5);
			}
		}
		// For 35 waves, tens is 3 and ones is 5. The wave digits reuse the "stage_" sprite names.
		int waveTensDigit = waveMaxNum/10;
		int waveOnesDigit = waveMaxNum - waveTensDigit * 10;
		wavaDatas[0].child.spriteName = string.Format("stage_{0}", waveOnesDigit);
		wavaDatas[1].child.spriteName = string.Format("stage_{0}", waveTensDigit);
	}
	
	
	/// <summary>
	/// Fades the play hint in and out, 0.6 seconds each, for a 1.2 second cycle, until the sprite
	/// has been destroyed.
	/// </summary>
	private IEnumerator _play_flashing()
	{
		for(;;)
		{
			yield	return	StartCoroutine(_anim.FadeIn(Play_flashing, 0.6f));
			//SceneLoadManager may call Destroy() to kill the whole scene, so make sure the object is still there..
			if(!Play_flashing)	yield	break;
			yield	return	StartCoroutine(_anim.FadeOut(Play_flashing, 0.6f));
			//SceneLoadManager may call Destroy() to kill the whole scene, so make sure the object is still there..
			if(!Play_flashing)	yield	break;
		}
	}
	
	// Use this for initialization
	public override void Start () {
		if(NetDataManager.IsCanConnectServer())
			FacebookBinding.enableFrictionlessRequests();
		_anim = AnimeManager.GetInstance();
	
		UserData.Save();
	
		SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.CHALLENGE, true);
	
		StartCoroutine(_play());
		// The item window is hidden at start and opened later through setItemIcon.
		challengeItemManager.gameObject.SetActive(false);
	}
	
	public override void Main () {
		
	}
}
