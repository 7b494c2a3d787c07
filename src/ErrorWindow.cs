/*
 * Builds the content of an alert popup whose prefab carries this component. Show handles network
 * errors and PresentShow handles present-code results. Each first wires all four buttons and hides
 * the Back, Update and PresentOk groups, then clones UnitText as a black label under this window
 * and reveals the group that matches the status. The button handlers then either quit the
 * application or ask PopupManager to delete the window, deciding by the stored network status.
 */
using UnityEngine;

public class ErrorWindow : MonoBehaviour {
  #region Publicメンバ

  public GameObject Error;

  public GameObject Back;

  public GameObject Update;

  public GameObject PresentOk;

  public UIButton BtnClose;

  public UIButton BtnBack;

  public UIButton BtnUpdate;

  public UIButton BtnOk;

  public SpriteText UnitText;

  #endregion

  #region Privateメンバ

  /// <summary>
  /// Written only by Show and read by the close and OK handlers to choose between quitting the app
  /// and closing the window.
  /// </summary>
  private NETWORK_STATUS _status;

  private string _message;

  #endregion

  #region Publicメソッド
  /// <summary>
  /// Drops one IndicatorManager count; if that was the last outstanding Create, the spinner hides
  /// and UI input unlocks.
  /// </summary>
  void Start(){
    IndicatorManager.Instance.Release ();
  }
  /// <summary>
  /// Buttons are set up before the text because _SetBtn hides every group and the text step then
  /// re-enables one; the reverse order would leave all of them hidden.
  /// </summary>
  public void Show(NETWORK_STATUS status, string message){
    _status = status;
    this._message = message;

    // ボタンの設定をする.
    _SetBtn();

    // 文字の生成処理をする.
    _CreateText();
  }
  public void PresentShow(Param.PresentStatus status){
    // ボタンの設定をする.
    _SetBtn();
    PresentText (status);
  }
  #endregion

  #region Privateメソッド

  /**
   * ボタンのイベント作成
   * */
  private void _SetBtn(){

    BtnClose.SetValueChangedDelegate(_pushBtnClose);
    BtnBack.SetValueChangedDelegate (_pushBtnClose);
    BtnUpdate.SetValueChangedDelegate (_pushBtnUpdate);
    BtnOk.SetValueChangedDelegate (_pushOk);

    // いったんすべて非表示にしてからフラグで制御する.
    Back.SetActive (false);
    Update.SetActive (false);
    PresentOk.SetActive (false);
  }

  /**
   * 文字の作成
   * */
  private void _CreateText(){
    SpriteText text = Instantiate (UnitText) as SpriteText;

    text.color = Color.black;
    text.SetCharacterSize (39);

    text.transform.parent = transform;
    text.gameObject.layer = gameObject.layer;
    text.transform.localPosition = new Vector3 (0,98,-40);

    // Maintenance shows the caller's message with the OK group, whose handler quits; version
    // errors show a fixed update notice with the Update group; any other status gets a fixed
    // connection-failure notice with Back.
    if(_status == NETWORK_STATUS.ERROR_MAINTENANCE){
      text.Text = _message;
      PresentOk.SetActive (true);
    } else if(_status == NETWORK_STATUS.ERROR_CLIENT_VERSION){
      text.Text = "新しいバージョンが出ています。\nアップデートしてください。";
      Update.SetActive (true);
    }else{
      text.Text = "サーバーとの通信に失敗しました。\n電波状況の良い場所でお試しください。";
      Back.SetActive (true);
    }
  }
  /**
   * プレゼント用の文字の作成
   * */
  private void PresentText(Param.PresentStatus status){
    SpriteText text = Instantiate (UnitText) as SpriteText;

    text.color = Color.black;
    text.SetCharacterSize (39);

    text.transform.parent = transform;
    text.gameObject.layer = gameObject.layer;
    text.transform.localPosition = new Vector3 (0,98,-40);

    // A status that matches none of these four branches leaves all three groups hidden.
    if(status == Param.PresentStatus.CODEERROR){
      text.Text = "コードが正しくありません。\nコードを確認してください。";
      Back.SetActive (true);
    } else if(status == Param.PresentStatus.CODEGETTED){
      text.Text = "このコードは使用済みです。\nコードを確認してください。";
      Back.SetActive (true);
    } else if(status == Param.PresentStatus.COINMAX){
      text.Text = "コインの受け取りに失敗しました。\nコインは最大9,999枚までです。";
      Back.SetActive (true);
    }else if(status == Param.PresentStatus.SUCCESS){
      text.Text = "プレゼントのコインを受け取りました。\nコインの残高をご確認ください。";
      PresentOk.SetActive (true);
    }
  }

  /**
   * 更新ボタン
   * */
  void _pushBtnUpdate(IUIObject obj){
    // For a client-version error _message is opened as a URL just before the app quits.
    Application.OpenURL (_message);
    Application.Quit();
  }

  /**
   * 戻るボタン
   * */
  void _pushBtnClose(IUIObject obj){
    // 再起動のみはアプリを閉じる
    if (_status == NETWORK_STATUS.ERROR_CLIENT_VERSION || _status == NETWORK_STATUS.ERROR_MAINTENANCE) {
      Application.Quit ();
    }else{
      // 開いているウィンドウを消す
      PopupManager.GetInstance().DeleteWindow();
    }
  }

  /**
   * OKボタン
   * */
  void _pushOk(IUIObject obj){
    if (_status == NETWORK_STATUS.ERROR_MAINTENANCE) {
      Application.Quit ();
    }else{
      PopupManager.GetInstance().DeleteWindow();
    }
  }
  #endregion
}
