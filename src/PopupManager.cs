/*
 * Opens modal popups from prefabs. Each public Set*, Alert or Assert call stores its callback and
 * flags, then _setWindow clones popupWindows[type] under loadingCamera, plays its open animation
 * and starts coroutines that fill in text, buttons, sound toggles, unit tips or help pages, each
 * fading in after waitForFadeTime. _popupWindow and the texture fields hold only the most recently
 * opened window's objects. Closing through the return button or DeleteWindow unloads those
 * textures, destroys the window, clears isActive, _isUpdate and _is_Loop, and only then invokes
 * the stored delegate. The Alert coroutines spin until _is_Loop clears, so callers can yield on
 * them until the window closes.
 */
using UnityEngine;
using System;
using System.Collections;

/// ポップアップに表示するウインドウのプレファブを管理するスクリプト
public class PopupManager : MonoBehaviour {
  /// プレハブ取得したいポップアップの種類
  public enum PopupType {
    /// <summary>
    /// Each value's ordinal indexes popupWindows in _createWindowSprite, so BIG opens element 0 and
    /// UNITWINDOW element 9; inserting or reordering values changes which prefab opens.
    /// </summary>
    BIG,
    SMALL,
    OPTION_BIG,
    OPTION_SMALL,
    UNIT_TIPS,
    HELP,
    TEXT,
    ALERT,
    PRESENTALERT,
    UNITWINDOW
  };

  /// リアクト機能を付けたボタンの返り値を
  /// 通常の関数に渡すためのデリゲート
  public delegate void PopupDelegate(bool isFlag = false);

  #region Publicメンバフィールド

  /// ポップアップウインドウのゲームオブジェクト配列
  /// 0: 大画面用，1: 小画面用
  public GameObject[] popupWindows;

  /// ポップアップを表示するカメラのゲームオブジェクト
  public Camera loadingCamera;

  /// <summary>
  /// Templates cloned per popup: baseSprite for texture-based messages and tip images, baseText for
  /// a message shown as literal text.
  /// </summary>
  public PackedSpriteManager baseSprite;
  public SpriteText baseText;

  /// ヘルプ画像のアイテム
  public UIListItemContainer helpItem;

  /// フェードイン開始までを外から調整しやすくするために用意した待ち時間
  public float waitForFadeTime;

  /// 文字を表示するときにかかるフェードイン時間
  public float fadeInTime;

  /// 説明文を表示する縦位置
  public float[] tipsHeights;

  #endregion

  #region Privateメンバフィールド

  /// <summary>
  /// Callback from the most recent public call; each call overwrites it, and closing invokes it
  /// once, with true only when a YES button was pressed.
  /// </summary>
  private PopupDelegate _delegate;

  /// <summary>
  /// Cached by GetInstance on its first successful lookup; nothing else assigns it.
  /// </summary>
  private static PopupManager Instance;

  /// <summary>
  /// Fetched lazily on the first _setWindow and reused by every fade and move coroutine.
  /// </summary>
  private AnimeManager _anim;

  /// アニメーションが終わっているかどうか
  private bool _is_ready = false;

  /// 何かを更新するかどうか
  private bool _isUpdate = false;

  /// 表示されているポップアップウインドウへの参照を保持する変数
  private GameObject _popupWindow;

  /// 生成したテクスチャの参照を保持する変数
  private Texture2D _textSprite;

  /// コールバック先となるゲームオブジェクト
  private GameObject _callBackObject;

  /// コールバック先となるメソッド名
  private string _callBackMethodName;

  /// 選択を有効にするかどうか
  private bool _isSelect = false;

  /// <summary>
  /// Stored by the Alert overloads so _setWindow can forward them to the prefab's ErrorWindow.
  /// </summary>
  private NETWORK_STATUS _status;
  private Param.PresentStatus _presentstatus;

  #endregion
  #region Privateメンバ定数

  /// 外部ファイルから読み込む文字のファイル名書式
  private string _popupTextFormat = "PopupMessage/{0}";

  /// Tipsの図に使う外部ファイルのファイル名書式
  private string _tipsImgFormat = "Tips/{0}_img";

  /// Tipsの説明文に使う外部ファイルのファイル名書式
  private string _tipsTextFormat = "Tips/{0}_text";

  /// Tipsの名前に使う外部ファイルのファイル名書式
  private string _tipsNameFormat = "Tips/{0}_name";

  /// ヘルプに使う外部ファイルのファイル名書式
  private string _helpNameFormat = "Help/help_{0:D2}";
  /// <summary>
  /// Alert coroutines loop while this is true; the return button and DeleteWindow clear it, which
  /// ends the wait.
  /// </summary>
  private bool _is_Loop = true;
  #endregion

  #region Privateメンバフィールド

  /// Tipsを出すアニメキャラのid
  private int _animId;

  /// ヘルプ画面の最初のページ
  private int _startHelpId;

  /// ヘルプ画面の枚数
  private int _helpNum;

  /// 読み込んだTipsのテクスチャへの参照を保持する変数
  /// 0: 図，1: 名前，2: 説明文
  private Texture2D[] _tipsSprites;

  /// オプションBGMのボタン
  private UIButton[] _btnBGMs;

  /// オプションSEのボタン
  private UIButton[] _btnSEs;

  /// ヘルプを督促するリスト
  private UIScrollList _list;

  /// 読み込んだテクスチャへの参照を保持する変数
  private Texture2D[] _helpTextures;

  /// ヘルプ左向き矢印
  private PackedSpriteManager _helpLeftAllow;

  /// ヘルプ右向き矢印
  private PackedSpriteManager _helpRightAllow;

  #endregion

  #region Publicプロパティ

  /// <summary>
  /// Set true whenever a window opens; SetText refuses to open while it is true, and the closing
  /// paths set it false.
  /// </summary>
  public bool isActive { get; set; }

  public bool isShowError { get; set; }

  #endregion

  #region Updateメソッド

  /// <summary>
  /// Arrow visibility is refreshed each frame only after _moveHelpAllows has looked the arrows up
  /// and raised _isUpdate; before that the arrow fields can still be unset.
  /// </summary>
  public void Update()
  {
    if (!_isUpdate) return;
    _updateHelpAllows();
  }

  #endregion


  #region Publicメソッド

  /// 引数に渡したポップアップを表示する
  public void SetBig(string inTextName, PopupDelegate del = null)
  {
    _isSelect = false;
    _delegate = del;

    _setWindow(PopupType.BIG, inTextName);
  }
  /// <summary>
  /// The only entry that can enable YES/NO selection; with inSelectFlag true the return button is
  /// hidden and the delegate receives the choice.
  /// </summary>
  public void SetBig(string inTextName, PopupDelegate del = null, bool inSelectFlag = false)
  {
    _delegate = del;
    _isSelect = inSelectFlag;

    _setWindow(PopupType.BIG, inTextName);
  }
  public void SetSmall(string inTextName, PopupDelegate del = null)
  {
    _isSelect = false;
    _delegate = del;

    _setWindow(PopupType.SMALL, inTextName);
  }
  public void SetOptionBig(PopupDelegate del = null)
  {
    _isSelect = false;
    _delegate = del;

    _setWindow(PopupType.OPTION_BIG);
  }
  public void SetOptionSmall(PopupDelegate del = null)
  {
    _isSelect = false;
    _delegate = del;

    _setWindow(PopupType.OPTION_SMALL);
  }
  public void SetUnitTips(int inAnimId, PopupDelegate del = null)
  {
    _isSelect = false;
    _delegate = del;

    _animId = inAnimId;
    _setWindow(PopupType.UNIT_TIPS);
  }
  public void SetHelpWindow(int inStartHelpId, int inHelpNum, PopupDelegate del = null)
  {
    _isSelect = false;
    _delegate = del;

    _startHelpId = inStartHelpId;
    _helpNum = inHelpNum;
    _setWindow(PopupType.HELP);
  }
  public void SetUnitWindow(PopupDelegate del = null)
  {
    _isSelect = false;
    _delegate = del;

    _setWindow(PopupType.UNITWINDOW);
  }

  /// <summary>
  /// Same teardown as the return button but with no _is_ready check, so it also closes a window
  /// that is still playing its open animation; ErrorWindow calls it from its buttons.
  /// </summary>
  public void DeleteWindow()
  {
    _releaseSprites();
    Destroy(_popupWindow);
    isActive = false;
    _isUpdate = false;
    _is_Loop = false;

    // Called once the window is closed, so a popup the callback opens stays up.
    if (_delegate != null)
      _delegate(false);
  }
  public void SetText(string inText, PopupDelegate del = null)
  {
    // While another popup is up the call is dropped entirely, including its delegate, which then
    // never fires.
    if (isActive) return;
    _isSelect = false;
    _delegate = del;

    _setWindow(PopupType.TEXT, inText);
  }
  /// <summary>
  /// Shows a text popup with its only button hidden and never finishes, so the message stays until
  /// something else destroys the window.
  /// </summary>
  public IEnumerator Assert(string inText)
  {
    _isSelect = false;
    _delegate = null;
    UIManager.instance.LockInput ();

    _setWindow(PopupType.TEXT, inText);
    _popupWindow.transform.Find("ButtonYes").gameObject.SetActive(false);
    while(true){yield return 0;}
  }
  /// <summary>
  /// The window's ErrorWindow handles the buttons; the loop ends when its handler calls
  /// DeleteWindow, which clears _is_Loop, while a quitting handler ends the app instead.
  /// </summary>
  public IEnumerator Alert(string inText, PopupDelegate del = null,NETWORK_STATUS status = NETWORK_STATUS.SUCCESS){
    _delegate = del;
    _status = status;
    _is_Loop = true;

    _setWindow (PopupType.ALERT, inText);

    while (_is_Loop){
      yield return 0;
    }
  }
  public IEnumerator Alert(string inText, Param.PresentStatus status){
    _delegate = null;
    _presentstatus = status;
    _is_Loop = true;

    _setWindow (PopupType.PRESENTALERT, inText);

    while (_is_Loop){
      yield return 0;
    }
  }
  #endregion

  #region Privateメソッド

  /**
    各タイプに合わせて必要なパラメータを用意する
    */
  private void _setWindow(PopupType inType)
  {
    _setWindow(inType, null);
  }

  private void _setWindow(PopupType inType, string inTextName)
  {
    // Every open unlocks UI input, lifting a lock held by IndicatorManager.Create or Assert so the
    // popup's buttons can be pressed.
    UIManager.instance.UnlockInput ();
    isActive = true;

    if (_anim == null)
    {
      _anim = AnimeManager.GetInstance();
    }

    // StartCoroutine runs _createWindowSprite synchronously up to its first yield, which comes
    // after Instantiate, so _popupWindow already points at the new window when the cases below and
    // Assert search its children.
    StartCoroutine(_createWindowSprite(inType));

    switch (inType)
    {
    case PopupType.BIG:
    case PopupType.SMALL:
      // BIG and SMALL show either the return button or the YES/NO pair, never both: _isSelect true
      // hides ButtonReturn, while false hides ButtonYes and ButtonNo.
      if (_isSelect)
      {
        StartCoroutine(_createReturnBtn(false));
        StartCoroutine(_createSelectBtn(true));
      }
      else
      {
        StartCoroutine(_createReturnBtn(true));
        StartCoroutine(_createSelectBtn(false));
      }
      StartCoroutine(_createTextSprite(inTextName));
      break;
    case PopupType.OPTION_BIG:
      StartCoroutine(_createReturnBtn(true));
      StartCoroutine(_createOptionSound());
      // Only OPTION_BIG wires the Tutorial and Opening buttons; OPTION_SMALL gets just the return
      // button and sound toggles.
      _createOptionPlay();
      break;
    case PopupType.OPTION_SMALL:
      StartCoroutine(_createReturnBtn(true));
      StartCoroutine(_createOptionSound());
      break;
    case PopupType.UNIT_TIPS:
      StartCoroutine(_createReturnBtn(true));
      StartCoroutine(_createUnitTips());
      break;
    case PopupType.HELP:
      StartCoroutine(_createReturnBtn(true));
      StartCoroutine(_createHelp());
      break;
    case PopupType.TEXT:
      StartCoroutine(_createTextSprite(inTextName));
      StartCoroutine(_createOkBtn());
      break;
    // UNITWINDOW gets only the prefab and its open animation; nothing inside it is wired here.
    case PopupType.UNITWINDOW:
      break;
    case PopupType.ALERT:
      // The prefab's ErrorWindow builds its own label and buttons from the stored status and text.
      _popupWindow.transform.gameObject.GetComponent<ErrorWindow> ().Show (_status,inTextName);
      break;
    case PopupType.PRESENTALERT:
      _popupWindow.transform.gameObject.GetComponent<ErrorWindow> ().PresentShow (_presentstatus);
      break;
    }
  }

  private IEnumerator _createWindowSprite(PopupType inType)
  {
    _popupWindow = (GameObject)Instantiate(popupWindows[(int)inType]);
    var windowAnim = _popupWindow.GetComponent<Animation>();

    _popupWindow.transform.parent = loadingCamera.gameObject.transform;
    _popupWindow.transform.localPosition = new Vector3(0, 0, 100);

    // While the open animation plays, _is_ready stays false and the return button ignores presses.
    _is_ready = false;
    windowAnim.Play();

    while (windowAnim.isPlaying)
    {
      yield return 0;
    }

    _is_ready = true;
  }

  /// <summary>
  /// inTextName is first tried as a resource key: for "abc" it loads the Texture2D PopupMessage/abc
  /// and shows that; if none exists, the string itself becomes the label text.
  /// </summary>
  private IEnumerator _createTextSprite(string inTextName)
  {
    // テクスチャがあれば
    _textSprite = Resources.Load(string.Format(_popupTextFormat, inTextName)
                                 , typeof(Texture2D)) as Texture2D;

    GameObject textObject;
    if (_textSprite != null)
    {
      PackedSpriteManager sprite = (PackedSpriteManager)Instantiate(baseSprite);
      sprite.SetTexture(_textSprite);
      // Shown at twice the texture's pixel size, so a 200x40 image becomes a 400x80 sprite.
      sprite.SetSize(_textSprite.width * 2, _textSprite.height * 2);
      sprite.transform.parent = _popupWindow.transform;
      sprite.transform.localPosition = new Vector3(0, 35, -5);
      textObject = sprite.gameObject;
    }
    else
    {
      SpriteText text = Instantiate(baseText) as SpriteText;

      text.transform.parent = _popupWindow.transform;
      text.transform.localPosition = new Vector3(0, 35, -5);
      text.Text = inTextName;
      textObject = text.gameObject;
    }

    // Both branches wait waitForFadeTime and then fade the chosen object in.
    yield return new WaitForSeconds(waitForFadeTime);
    StartCoroutine(_anim.FadeIn(textObject, fadeInTime));
  }

  /// <summary>
  /// Each cache is unloaded and then nulled, so a second call unloads nothing.
  /// </summary>
  private void _releaseSprites()
  {
    if (_textSprite != null)
    {
      Resources.UnloadAsset(_textSprite);
      _textSprite = null;
    }

    if (_tipsSprites != null)
    {
      foreach (var sprite in _tipsSprites)
      {
        Resources.UnloadAsset(sprite);
      }
      _tipsSprites = null;
    }

    if (_helpTextures != null)
    {
      foreach (var tex in _helpTextures)
      {
        Resources.UnloadAsset(tex);
      }
      _helpTextures = null;
    }
  }

  /// <summary>
  /// When disabled, the button is hidden and the coroutine exits at once; when enabled, it is wired
  /// to _push_btnReturn and fades in after the wait.
  /// </summary>
  private IEnumerator _createReturnBtn(bool isEnabled)
  {
    var btnReturn = _popupWindow.transform.Find("ButtonReturn").gameObject.GetComponent<UIButton>();
    if (!isEnabled)
    {
      btnReturn.gameObject.SetActive(false);
      yield break;
    }

    btnReturn.SetValueChangedDelegate(_push_btnReturn);

    yield return new WaitForSeconds(waitForFadeTime);
    StartCoroutine(_anim.FadeIn(btnReturn, fadeInTime));
  }

  private IEnumerator _createSelectBtn(bool isEnabled)
  {
    var btnYes = _popupWindow.transform.Find("ButtonYes").gameObject.GetComponent<UIButton>();
    var btnNo = _popupWindow.transform.Find("ButtonNo").gameObject.GetComponent<UIButton>();
    if (!isEnabled)
    {
      btnYes.gameObject.SetActive(false);
      btnNo.gameObject.SetActive(false);
      yield break;
    }

    btnYes.SetValueChangedDelegate(_push_btnSelect);
    // These Data strings are what _push_btnSelect compares to decide whether the delegate gets
    // true or false.
    btnYes.Data = "YES";
    btnNo.SetValueChangedDelegate(_push_btnSelect);
    btnNo.Data = "NO";

    yield return new WaitForSeconds(waitForFadeTime);
    StartCoroutine(_anim.FadeIn(btnYes, fadeInTime));
    StartCoroutine(_anim.FadeIn(btnNo, fadeInTime));
  }

  /// <summary>
  /// The text popup reuses ButtonYes with Data "YES", so its OK press hands true to the delegate.
  /// </summary>
  private IEnumerator _createOkBtn()
  {
    var btnYes = _popupWindow.transform.Find("ButtonYes").gameObject.GetComponent<UIButton>();
    btnYes.SetValueChangedDelegate(_push_btnSelect);
    btnYes.Data = "YES";

    yield return new WaitForSeconds(waitForFadeTime);
    StartCoroutine(_anim.FadeIn(btnYes, fadeInTime));
  }

  private IEnumerator _createOptionSound()
  {
    var labels = _popupWindow.transform.Find("Labels").gameObject;
    var buttons = _popupWindow.transform.Find("Buttons").gameObject;

    // BGMのオンオフ
    _btnBGMs = new UIButton[2];

    _btnBGMs[0] = _popupWindow.transform.Find("Buttons/BGMOn").gameObject.GetComponent<UIButton>();
    _btnBGMs[0].SetValueChangedDelegate(_push_btnBgm);
    _btnBGMs[0].Data = "ON";

    _btnBGMs[1] = _popupWindow.transform.Find("Buttons/BGMOff").gameObject.GetComponent<UIButton>();
    _btnBGMs[1].SetValueChangedDelegate(_push_btnBgm);
    _btnBGMs[1].Data = "OFF";

    // Each pair shows only the button that matches the current state: with BGM enabled, BGMOn
    // stays visible and BGMOff is hidden, and pressing BGMOn turns BGM off and swaps them.
    if (SoundManager.GetInstance().isBgmEnabled)
    {
      _btnBGMs[1].gameObject.SetActive(false);
    }
    else
    {
      _btnBGMs[0].gameObject.SetActive(false);
    }

    // SEのオンオフ
    _btnSEs = new UIButton[2];

    _btnSEs[0] = _popupWindow.transform.Find("Buttons/SEOn").gameObject.GetComponent<UIButton>();
    _btnSEs[0].SetValueChangedDelegate(_push_btnSe);
    _btnSEs[0].Data = "ON";

    _btnSEs[1] = _popupWindow.transform.Find("Buttons/SEOff").gameObject.GetComponent<UIButton>();
    _btnSEs[1].SetValueChangedDelegate(_push_btnSe);
    _btnSEs[1].Data = "OFF";

    if (SoundManager.GetInstance().isSeEnabled)
    {
      _btnSEs[1].gameObject.SetActive(false);
    }
    else
    {
      _btnSEs[0].gameObject.SetActive(false);
    }

    yield return new WaitForSeconds(waitForFadeTime);
    StartCoroutine(_anim.FadeIn(labels, fadeInTime));
    StartCoroutine(_anim.FadeIn(buttons, fadeInTime));
  }

  private void _createOptionPlay()
  {
    var btnTutorial = _popupWindow.transform.Find("Buttons/Tutorial").gameObject.GetComponent<UIButton>();
    btnTutorial.SetValueChangedDelegate(_push_btnTutorial);

    var btnOpening = _popupWindow.transform.Find("Buttons/Opening").gameObject.GetComponent<UIButton>();
    btnOpening.SetValueChangedDelegate(_push_btnOpening);
  }

  /// <summary>
  /// Loads the image, name and description textures named after the anim master's animName and
  /// places each at the matching tipsHeights entry; a missing master row or the first missing
  /// texture ends the coroutine, skipping the fade-in and the NewGhost blink.
  /// </summary>
  private IEnumerator _createUnitTips()
  {
    // 画像とテキストを読み込む
    _tipsSprites = new Texture2D[tipsHeights.Length];

    var tipsObjects = _popupWindow.transform.Find("Tips").gameObject;

    // anim_master.csvの中のanimName
    var masterData = DataBase.GetMasterData(
      DataBase.MasterNames.MASTER_ANIM, _animId) as AnimMaster;
    if (masterData == null) yield break;
    var animName = masterData.animName;

    _tipsSprites[0] = (Texture2D)Resources.Load(string.Format(_tipsImgFormat, animName)
                                                , typeof(Texture2D));
    _tipsSprites[1] = (Texture2D)Resources.Load(string.Format(_tipsNameFormat, animName)
                                                , typeof(Texture2D));
    _tipsSprites[2] = (Texture2D)Resources.Load(string.Format(_tipsTextFormat, animName)
                                                , typeof(Texture2D));

    for (int i = 0; i < tipsHeights.Length; ++i)
    {
      if (_tipsSprites[i] == null) yield break;

      PackedSpriteManager sprite = Instantiate(baseSprite) as PackedSpriteManager;
      sprite.SetTexture(_tipsSprites[i]);
      sprite.SetSize(_tipsSprites[i].width * 2, _tipsSprites[i].height * 2);
      sprite.transform.parent = tipsObjects.transform;
      sprite.transform.localPosition = new Vector3(0, tipsHeights[i], 0);
    }

    yield return new WaitForSeconds(waitForFadeTime);
    StartCoroutine(_anim.FadeIn(tipsObjects, fadeInTime));
    StartCoroutine(_blinkNewGhost());
  }

  private IEnumerator _createHelp()
  {
    _list = _popupWindow.transform.Find("List").gameObject.GetComponent<UIScrollList>();

    // Page i loads Help/help_{start+i} padded to two digits: start 3 with 2 pages loads help_03
    // and help_04, each into a fresh list item.
    _helpTextures = new Texture2D[_helpNum];
    var helpSprites = new PackedSpriteManager[_helpNum];
    for (int i = 0; i < _helpNum; ++i)
    {
      _helpTextures[i] = (Texture2D)Resources.Load(string.Format(_helpNameFormat, _startHelpId + i)
                                                   , typeof(Texture2D));

      var item = Instantiate(helpItem) as UIListItemContainer;
      helpSprites[i] = item.transform.Find("HelpImg").gameObject.GetComponent<PackedSpriteManager>();
      helpSprites[i].SetTexture(_helpTextures[i]);
      helpSprites[i].SetUVs(new Rect(0, 0, 1, 1));

      _list.AddItem(item);
    }

    yield return new WaitForSeconds(waitForFadeTime);
    foreach (var sprite in helpSprites)
    {
      StartCoroutine(_anim.FadeIn(sprite, fadeInTime));
    }

    // Arrow motion starts only after every page has been queued to fade in.
    StartCoroutine(_moveHelpAllows());
  }

  private IEnumerator _moveHelpAllows()
  {
    _helpLeftAllow = _popupWindow.transform.Find("AllowLeft").gameObject.GetComponent<PackedSpriteManager>();
    _helpRightAllow = _popupWindow.transform.Find("AllowRight").gameObject.GetComponent<PackedSpriteManager>();

    StartCoroutine(_anim.FadeIn(_helpLeftAllow, fadeInTime));
    StartCoroutine(_anim.FadeIn(_helpRightAllow, fadeInTime));

    // Raised only here, after both arrows are assigned, because Update reads them through
    // _updateHelpAllows.
    _isUpdate = true;
    // Each 0.5 s cycle moves the arrows 10 units outward over 0.1 s and back over 0.05 s, so their
    // net offset stays zero; once the window is destroyed the arrow compares equal to null and the
    // loop ends.
    while (true)
    {
      if (_helpLeftAllow == null) yield break;

      StartCoroutine(_anim.DiffMove(_helpLeftAllow.transform, 0.1f, new Vector3(-10, 0, 0)));
      StartCoroutine(_anim.DiffMove(_helpRightAllow.transform, 0.1f, new Vector3(10, 0, 0)));
      yield return new WaitForSeconds(0.1f);

      if (_helpLeftAllow == null) yield break;

      StartCoroutine(_anim.DiffMove(_helpLeftAllow.transform, 0.05f, new Vector3(10, 0, 0)));
      StartCoroutine(_anim.DiffMove(_helpRightAllow.transform, 0.05f, new Vector3(-10, 0, 0)));
      yield return new WaitForSeconds(0.4f);
    }
  }

  /// <summary>
  /// With n pages the left arrow shows once ScrollPosition passes 0.5/n and the right arrow while
  /// it is below 1 - 0.5/n: for n = 4 they hide below 0.125 and above 0.875 respectively; a single
  /// page hides both.
  /// </summary>
  private void _updateHelpAllows()
  {
    if (_helpNum > 1)
    {
      _helpLeftAllow.gameObject.renderer.enabled = _list.ScrollPosition > 0.5 / _helpNum;
      _helpRightAllow.gameObject.renderer.enabled = _list.ScrollPosition < 1 - 0.5 / _helpNum;
    }
    else
    {
      _helpLeftAllow.gameObject.renderer.enabled = false;
      _helpRightAllow.gameObject.renderer.enabled = false;
    }
  }

  /// <summary>
  /// Toggles the NewGhost object every 0.3 s until the window, and the object with it, is
  /// destroyed.
  /// </summary>
  private IEnumerator _blinkNewGhost()
  {
    var newGhost = _popupWindow.transform.Find("NewGhost").gameObject;

    while (true)
    {
      yield return new WaitForSeconds(0.3f);
      if (newGhost == null) yield break;
      newGhost.SetActive(false);

      yield return new WaitForSeconds(0.3f);
      if (newGhost == null) yield break;
      newGhost.SetActive(true);
    }
  }

  private void _push_btnReturn(IUIObject obj)
  {
    // Presses made during the open animation are ignored.
    if (!_is_ready) return;

    _releaseSprites();
    Destroy(_popupWindow);
    isActive = false;
    _isUpdate = false;
    _is_Loop = false;

    // Called once the window is closed, so a popup the callback opens stays up.
    if (_delegate != null)
      _delegate(false);
  }

  /// <summary>
  /// The delegate receives true only when the pressed button's Data is "YES"; any other value gives
  /// false.
  /// </summary>
  private void _push_btnSelect(IUIObject obj)
  {
    _releaseSprites();
    Destroy(_popupWindow);
    isActive = false;
    _isUpdate = false;

    // Called once the window is closed, so a popup the callback opens stays up.
    if (_delegate != null)
      _delegate(obj.Data.ToString().CompareTo("YES") == 0 ? true : false);
  }

  /// <summary>
  /// Data names the button that was showing: "ON" means BGM is currently on, so pressing it turns
  /// BGM off and shows the OFF button; any other value turns BGM back on.
  /// </summary>
  private void _push_btnBgm(IUIObject obj)
  {
    if (obj.Data.ToString().CompareTo("ON") == 0)
    {
      _btnBGMs[0].gameObject.SetActive(false);
      _btnBGMs[1].gameObject.SetActive(true);

      _btnBGMs[1].SetColor(Color.white);

      SoundManager.GetInstance().isBgmEnabled = false;
    }
    else
    {
      _btnBGMs[1].gameObject.SetActive(false);
      _btnBGMs[0].gameObject.SetActive(true);

      _btnBGMs[0].SetColor(Color.white);

      SoundManager.GetInstance().isBgmEnabled = true;
    }
  }

  /// <summary>
  /// Mirrors _push_btnBgm for sound effects, using the SE button pair and isSeEnabled.
  /// </summary>
  private void _push_btnSe(IUIObject obj)
  {
    if (obj.Data.ToString().CompareTo("ON") == 0)
    {
      _btnSEs[0].gameObject.SetActive(false);
      _btnSEs[1].gameObject.SetActive(true);

      _btnSEs[1].SetColor(Color.white);

      SoundManager.GetInstance().isSeEnabled = false;
    }
    else
    {
      _btnSEs[1].gameObject.SetActive(false);
      _btnSEs[0].gameObject.SetActive(true);

      _btnSEs[0].SetColor(Color.white);

      SoundManager.GetInstance().isSeEnabled = true;
    }
  }

  private void _push_btnTutorial(IUIObject obj)
  {
    StartCoroutine(_changeTutorialScene());
  }

  /// <summary>
  /// The window is destroyed at once, but isActive stays true until the curtain has closed, so
  /// SetText calls are refused during the transition; only then does the Tutorial scene load.
  /// </summary>
  private IEnumerator _changeTutorialScene()
  {
    Destroy(_popupWindow);
    yield return StartCoroutine(CurtainManager.GetInstance().closeCurtain());
    isActive = false;

    StartCoroutine(SceneLoadManager.GetInstance().ChangeScene("Tutorial"));
  }

  private void _push_btnOpening(IUIObject obj)
  {
    StartCoroutine(_changeOpeningScene());
  }

  /// <summary>
  /// Same sequence as _changeTutorialScene, but it loads the Opening scene.
  /// </summary>
  private IEnumerator _changeOpeningScene()
  {
    Destroy(_popupWindow);
    yield return StartCoroutine(CurtainManager.GetInstance().closeCurtain());
    isActive = false;

    StartCoroutine(SceneLoadManager.GetInstance().ChangeScene("Opening"));
  }

  #endregion

  #region Galleryにいなかったので自作のgetter

  /// <summary>
  /// Returns the cached instance, or searches the scene when it is unset or destroyed, since
  /// Unity's bool conversion treats a destroyed object as false; returns null when no PopupManager
  /// exists.
  /// </summary>
  public static PopupManager GetInstance()
  {
    if (Instance)
    {
      return Instance;
    }

    var res = (PopupManager)FindObjectOfType(typeof(PopupManager));
    if (res != null)
    {
      Instance = res;
    }

    return Instance;
  }

  #endregion
}
