/*
 * Sends one game-server request at a time as a signed form POST and decodes the JSON reply into
 * shared status and per-instance data. A subclass sets _command, calls CreatePostData, adds its
 * own fields and then runs exec as a coroutine. exec appends the common fields and an HMAC-SHA256
 * hash of the encoded form, sends the request, waits for the reply and parses result, message,
 * total and entry. For error statuses it shows a blocking popup. Status, the login token and the
 * busy and error-wait flags are static, so all instances share them.
 */
using UnityEngine;
using System.Collections;
using HTTP;

using System.Security.Cryptography;
using System.Text.RegularExpressions;

//============================================================
/**
 * Unityの通信を一つにしました。
 */
public class NwBase : MonoBehaviour
{
	#region -- フィールド
	
	/// <summary>
	/// Status of the most recent request from any instance; exec sets it to BUSY before sending,
	/// and the reply's result code replaces it.
	/// </summary>
	public static NETWORK_STATUS Status { get; protected set; }
	protected 	string 		_url;					/// URL
	protected	string 		_command;				/// 接続先処理命令
	protected	WWWForm 	_form;					/// ポストデータ格納用
	/// <summary>
	/// False while exec runs; set again when exec finishes or when setEntry supplies data.
	/// </summary>
	protected 	bool 		_is_end;				/// ダウンロード終了フラグ
	protected 	string 		_message;				/// メッセージ
	protected object		_data;					/// 取得したデータ
	protected 	int 		_total;					/// 総数（"total"がある場合のみ）
	/// <summary>
	/// Decoded reply; message, total and entry are set to null here after they are copied out.
	/// </summary>
	protected Hashtable		_result;				/// レスポンス生データ
	private static bool		_is_login = false;		/// ログインフラグ
	
	//3.11 mod ログイン時に則データを更新する際に本体ユーザーIDが変化してしまうのを防ぐための対応
	private static string 	_useruuid = string.Empty;	/// 本体ユーザーID
	
	//200  mod ログイン以後に必要なtokenのハッシュ値。
	private static string 	_token    = string.Empty;	/// ユーザートークン
	private static string 	client_ver	= Config.CLIENT_VERSION;			/// クライアントバージョン
	private static ClientType 	client_type	= Config.CLIENT_TYPE;/// クライアントタイプ
	/// <summary>
	/// Cleared while a request is in flight; exec waits on it, so requests from all instances run
	/// one after another.
	/// </summary>
	private static bool		_network	= true;			/// 通信可能フラグ
	/// <summary>
	/// Error handlers spin while this is true; the popup callback or a hidden-error setting clears
	/// it.
	/// </summary>
	private static bool		_is_Loop	= true;			/// エラー表示待ちフラグ
	
	#endregion
	
	/// ネットワークチェック
	public static bool IsSuccess
	{
		get
		{
			return ( NwBase.Status == NETWORK_STATUS.SUCCESS );
		}
	}
	
	/// GameServer通信時の情報を初期化する
	///// @param isLogin 	ログイン情報が必要か？
	public void Setting( bool isLogin, string inUserUuid, string inToken ){
		// _createPostData overwrites _useruuid from UserData.userId before each send, so this
		// value lasts only until the next request.
		_useruuid 	= inUserUuid;
		_is_login 	= isLogin;
		_token 		= inToken;
	}
	
	/// GameServer通信時の情報を初期化する
	/// @param isLogin 	ログイン情報が必要か？
	public void Setting( bool isLogin, string inToken ){
		_is_login 	= isLogin;
		_token 		= inToken;
	}

	/// ゲームサーバー通信用のパラメータを作成
	public void _createPostData() {
		// Builds a new form only when none exists; otherwise the common fields are appended to
		// whatever the caller already added.
		if( _form == null ){
			CreatePostData();
		}
		
		//UUID取得
		_useruuid = UserData.userId;
		
		AddPostData("uuid", _useruuid);
		
		// A login Facebook ID is preferred over the stored one; when both are empty, no facebookid
		// field is sent.
		if(string.IsNullOrEmpty(UserData.FaceBookIDLogin) == false)
		{
			AddPostData("facebookid", UserData.FaceBookIDLogin);
		}else if(string.IsNullOrEmpty(UserData.FaceBookID) == false){
			AddPostData("facebookid", UserData.FaceBookID);
		}
		
		AddPostData("client_ver", client_ver);
		// Sent as the enum's integer value through the int overload.
		AddPostData("client_type", (int)client_type);
		
		if ( _is_login ) {
			//200  mod ユーザートークン情報を設定
			AddPostData("token", _token);
			// Local time as 17 digits, from year through milliseconds.
			AddPostData("act_time", System.DateTime.Now.ToString("yyyyMMddHHmmssfff"));
		}
		
		// Must come last: the hash covers the form as built so far, so a field added after it
		// would not be covered.
		AddPostData("hash", _createFormHash());
	}
	
	/// ゲームサーバー通信を行う
	public IEnumerator exec() {
		//  通信が完了するまで待機、通信は一つしか出来ない設定
		while( _network == false ){
			yield return 0;
		}
		_is_Loop = true;
		_network = false;
		
		_initializeConnect();
		
		_createPostData();
		
		_url = LHUtil.GetFQDN() + _command;
		
		LHDebug.Log(string.Format("-- <{0}> URL: {1} [{2}]", this.GetType().ToString(), _url, System.DateTime.Now));
		//3.11 mod コネクト
		var request		= new Request( _url, _form );
		request.headers.Set("User_Agent", GetUserAgent());
		request.Send();
		
		// 通信中か、通信後はレスポンス値に合わせて処理する
		yield return StartCoroutine(_waitingForConnectServer(request));
		//エラー処理のチェック
		yield return StartCoroutine(_checkServerError());
		
		// Released only after any error popup has been dismissed, so queued requests stay blocked
		// until then.
		_network = true;
		_is_end = true;
	}
	
	//========================================
	private IEnumerator _waitingForConnectServer(Request inRequest)
	{
		// Polls once per frame: an exception sets ERROR and stops, and a finished request with a
		// response is parsed.
		while( inRequest != null ) {
			if( inRequest.exception != null ) {
				LHDebug.LogWarning(inRequest.exception.ToString());
				Status = NETWORK_STATUS.ERROR;
				break;
			}
		
			if( inRequest.isDone == true ) {
				if(inRequest.response != null)
				{
					_receiveSuccessData(inRequest);
					break;
				}
				
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void _receiveSuccessData(Request inRequest)
	{
		string text = inRequest.response.Text;
		//responseをデコードして値取り出し
		LHDebug.Log(string.Format("-- <{0}> Response: {1}", this.GetType().ToString(), text));
		// A reply that is not a JSON object has no result.
		_result = JSON.JsonDecode( text ) as Hashtable;
		if (_result == null) {
			Status = NETWORK_STATUS.NO_RESULT;
			return;
		}
		
		//result取得
		if (_result.ContainsKey( "result" )) {
			// The result text is parsed as an int and cast to the enum; a non-numeric value makes
			// int.Parse throw FormatException.
			Status = (NETWORK_STATUS)(int.Parse( _result["result"].ToString() ));
		} else { 
			Status = NETWORK_STATUS.NO_RESULT;
		}
		
		//message取得
		if (_result.ContainsKey( "message" )) {
			_message = (string)_result["message"];
			// Strips the six-character prefix only when it starts the message, e.g. "SvMsg:Retry"
			// becomes "Retry".
			if( _message.IndexOf("SvMsg:") == 0 ) {
				_message = _message.Substring(6); // SvMsg:削除
			}
			_result["message"] = null;
		}
		//total取得
		if (_result.ContainsKey( "total" )) {
			// Unboxing cast: the decoded value must be a boxed int, otherwise InvalidCastException
			// is thrown.
			_total = (int)_result["total"];
			_result["total"] = null;
		}
		//entry取得
		if (_result.ContainsKey( "entry" )) {
			// entry may be a list, a table or a scalar; getNumEntries and getEntry depend on its
			// runtime type.
			_data	= _result["entry"];
			_result["entry"] = null;
		}
	}
	
	private IEnumerator _checkServerError()
	{
		LHDebug.Log(string.Format("-- <{0}> StatusCode: {1}", this.GetType().ToString(), Status.ToString()));
		// 通信に失敗した場合
		switch ( Status ) {
		case NETWORK_STATUS.SUCCESS:
			break;
		case NETWORK_STATUS.ERROR:
			yield return StartCoroutine(_errorConnection());
			break;
		case NETWORK_STATUS.ERROR_PARAM:
		case NETWORK_STATUS.ERROR_BAD_TOKEN:
		case NETWORK_STATUS.ERROR_NO_LOGIN:
		case NETWORK_STATUS.ERROR_DB_NO_RECORD:
		case NETWORK_STATUS.ERROR_LESS_MEDAL:
			// These server-side rejections all share the restart-required popup.
			yield return StartCoroutine(_errorCritical());
			break;
		case NETWORK_STATUS.ERROR_CLIENT_VERSION:
			yield return StartCoroutine(_errorClientVersion());
			break;
		case NETWORK_STATUS.ERROR_MAINTENANCE:
			yield return StartCoroutine(_maintenance());
			break;
		}
	}
	
	/// 通信の状態を初期化する
	void _initializeConnect(){
				
		// ステータスの初期化
		_is_end = false;
		Status = NETWORK_STATUS.BUSY;
	}
	
	/// エントリの取得ステータスを送信
	public void setEntry( object inEntry )
	{
		// Lets a caller supply data and mark completion without sending a request.
		_data 	= inEntry;
		_is_end = true;
	}
	
	/// ダウンロード終了フラグ
	public bool isEnd()
	{
		return _is_end;
	}
	
	/// エントリの数を取得する
	public int getNumEntries()
	{
		int numData;
		// Matches exact types only, so subclasses and scalar entries count as 0; a null _data
		// throws on GetType.
		if(_data.GetType() == typeof(ArrayList))
		{
			numData = (_data as ArrayList).Count;
		}
		else if(_data.GetType() == typeof(Hashtable))
		{
			numData = (_data as Hashtable).Count;
		}
		else
		{
			numData = 0;
		}
		return 	numData;	 
	}
	
	/// エントリの取得（object型）
	public object getEntries()
	{
		return _data;
	}
	
	/// エントリの取得（index指定）
	public object getEntry( int index )
	{
		// Requires the entry to be an ArrayList; otherwise the as-cast yields null and the
		// indexing throws.
		return (_data as ArrayList)[ index ];
	}
	
	/// エントリの取得（element名指定）
	public object getEntry( object key )
	{
		// Hashtable returns null for a missing key.
		return (_data as Hashtable)[key];
	}
	
	/// ユーザーIDの取得
	public string getUserId()
	{
		return _useruuid;
	}
	
	/// GameServerレスポンスの生データを取得する
	public Hashtable getResult()
	{
		return _result;
	}
	
	/// totalの取得
	public int getTotalCount()
	{
		return _total;
	}
	
	/// ポストデータの初期化
	public void CreatePostData(){
		_form = new WWWForm();
		
	}
	
	/// 送信ポストデータの追加（int型）
	public void AddPostData( string inName, int inData ){
		AddPostData( inName, inData.ToString() );
	}
	
	/// 送信ポストデータの追加(string型)
	public void AddPostData( string inName, string inData ){
		// WWWForm URL-encodes each field; _createFormHash hashes that encoded body.
		_form.AddField(inName,inData);
	}
	
	/// ハッシュ生成
	private string _createFormHash(){
		// Encoded body as text, e.g. "uuid=abc&name=a%2fb".
		string text = System.Text.Encoding.UTF8.GetString( _form.data );
		// Upper-cases lowercase percent escapes, e.g. %2f becomes %2F, so the hashed text always
		// uses one escape case; the command is appended afterwards.
		text = System.Text.RegularExpressions.Regex.Replace(text , "%[a-z0-9][a-z0-9]" ,new MatchEvaluator(UpperConvert));
		
		text += _command;
		string hash = makeHash(text);
		return hash;
	}
	
	/// UPPER文字列にコンバート
	private string UpperConvert(Match inMatch)
	{
		return inMatch.Value.ToUpper();
	}
	
	/// rest APIレスポンスのhashチェック
	/// @param resみbody
	/// @return true/false
	private static bool _checkResponseHash( string inText ){
		char[] separators = { '{', '[' };
		int index = inText.IndexOfAny( separators );
		if ( index > 0 ) {
			var hash 		= inText.Substring( 0, index );
			var rest 		= inText.Substring( index, inText.Length - index );
			var hashedRest 	= makeHash( rest );
			if ( string.Compare( hash, hashedRest ) == 0 ) {
				return true;
			}
		}
		return false;
	}
	/// UserAgentの文字列を返す
	/// 例："iPhone 4S; iPhone OS; ARM11; 512"
	private string GetUserAgent()
	{
		// Sent as the User_Agent header; the memory size gets an M suffix, e.g. "...; 512M".
		string str = string.Empty +
			SystemInfo.deviceModel		+ "; "
			+ SystemInfo.operatingSystem	+ "; "
			+ SystemInfo.processorType		+ "; "
			+ SystemInfo.systemMemorySize	+ "M"
		;
		
		return str;
	}
	/// サーバーリクエストにチェックに使うhash値を生成する。
	/// @param inReq
	/// @return hash値
	public static string makeHash( string inData ) {
		// HMAC-SHA256 keyed with the UTF-8 bytes of NwDefine.SECRET_KEY; the 32-byte digest
		// becomes 64 lowercase hex characters.
		var utf8 = System.Text.Encoding.UTF8;
		byte[] data = utf8.GetBytes( inData );
		var key  = utf8.GetBytes( NwDefine.SECRET_KEY );
		
		var crypto 	= new HMACSHA256( key );
		var hash 	= crypto.ComputeHash( data );
		crypto.Clear();
		
		string sb = string.Empty;
		foreach ( byte h in hash ) {
			// Base 16 gives lowercase digits without padding, so PadLeft turns the "a" from 0x0a
			// into "0a".
			sb += System.Convert.ToString( h, 16 ).PadLeft( 2, '0' );
		}
		return sb;
	}

	//200
    public static string MakeHashLogin(string inLoginhash,string inSecretKdy)
    {
        var utf8 = System.Text.Encoding.UTF8;
        byte[] data = utf8.GetBytes(inSecretKdy);
        // The key is the secret key with the login hash appended, and the message is the second
        // argument; output uses makeHash's hex format.
        byte[] key = utf8.GetBytes(NwDefine.SECRET_KEY+inLoginhash);
        
        var crypto 	= new HMACSHA256( key );
        var hash 	= crypto.ComputeHash( data );
        crypto.Clear();
        
        string sb = string.Empty;
        foreach ( byte h in hash ) {
            sb += System.Convert.ToString( h, 16 ).PadLeft( 2, '0' );
        }
        return sb;
    }
	/// コネクションエラー
	private IEnumerator _errorConnection()
	{
		LHDebug.Log("  ************  NwBase  ************  _errorConnection XXX isShowError="+PopupManager.GetInstance().isShowError);
		string alertInfo = " Network connection error \n Please make sure connected to the Internet.";
		//モデルの表示
		if ( PopupManager.GetInstance().isShowError == false ) {
			NwBase._is_Loop = false;
		}else{		
			yield return StartCoroutine(PopupManager.GetInstance().Alert(alertInfo, new PopupManager.PopupDelegate(delegate_ReceiveDialog), NETWORK_STATUS.ERROR ));
		}
		
		// Holds exec here until the popup callback clears _is_Loop.
		while(_is_Loop){
			yield return null;
		}
	}
	
	/// 通信が失敗する致命的なエラー（バグとかサーバーダウンとか）
	private IEnumerator _errorCritical()
	{
		LHDebug.Log("  ************  NwBase  ************  _errorCritical XXX  isShowError="+PopupManager.GetInstance().isShowError);
		string alertInfo = " Unexpected error occurred \n Please restart the application";
		//モデルの表示
		if ( PopupManager.GetInstance().isShowError == false ) {
			NwBase._is_Loop = false;
		}else{		
			yield return StartCoroutine(PopupManager.GetInstance().Alert(alertInfo, new PopupManager.PopupDelegate(delegate_ReceiveDialog), NETWORK_STATUS.ERROR ));
		}

		while(_is_Loop){
			yield return null;
		}
	}
	
	/// 通信が失敗するアプリバージョンの問題
	private IEnumerator _errorClientVersion()
	{
		LHDebug.Log(" ***  Error  ***   _errorClientVersion() : _message=" + _message);
		// Shows the server's message, with its prefix already removed, instead of fixed text.
		yield return StartCoroutine(PopupManager.GetInstance().Alert(_message, new PopupManager.PopupDelegate(delegate_ReceiveDialog), NETWORK_STATUS.ERROR_CLIENT_VERSION ));
		while(_is_Loop){
			yield return null;
		}
	}
	/// メンテナンスを要求されます
	private IEnumerator _maintenance()
	{
		LHDebug.Log(" ***  Error  ***   _maintenance() : _message=" + _message);
		// Passes no callback, unlike the other handlers.
		yield return StartCoroutine(PopupManager.GetInstance().Alert(_message ,null, NETWORK_STATUS.ERROR_MAINTENANCE ));//メンテナンスになったら
		while(_is_Loop){
			yield return null;
		}
	}
	
	
	/// エラー表示後の処理
	protected void delegate_ReceiveDialog( bool isFlag ){
		// Ends the wait loop in whichever error handler is running, which lets exec release the
		// network flag.
		NwBase._is_Loop = false;
	}
	
	public void ReceiveDialogConnectCriticalError(){
		
	}
	
	#region ***** DEBUGCODE *****
	private void _tryLog(float inStartTime){
		float	wwwTime = Time.realtimeSinceStartup - inStartTime;
		int		tryNum 	= PlayerPrefs.GetInt( "TryLogNum" + this._command );
		float 	tryAve 	= PlayerPrefs.GetFloat( "TryLogAve" + this._command );
		tryAve 	= ((tryAve * tryNum)+ wwwTime) / (tryNum+1);
		tryNum++;
		PlayerPrefs.SetInt( "TryLogNum" + this._command, tryNum );
		PlayerPrefs.SetFloat( "TryLogAve" + this._command, tryAve );

		LHDebug.Log( _command + " wwwTime : " + wwwTime + "\nTryLogNum "+tryNum+" TryLogAve "+tryAve );
	}
	
	protected void _debug(string inFile){
	}
	
	/// <summary>
	/// Logs each entry's type for a list, or each key and value, with a count for list values, for
	/// a table; requires _data to be set.
	/// </summary>
	public void DebugData(){
		ArrayList entryArray = new ArrayList();
		Hashtable entryRow = new Hashtable();
		
		string tail = string.Empty;
		if(_data.GetType() == typeof(ArrayList))
		{
			entryArray = _data as ArrayList;
			foreach (object entry in entryArray)
			{
				LHDebug.Log(entry.GetType().ToString() + " <<<< ");
			}
		}
		else if(_data.GetType() == typeof(Hashtable))
		{
			entryRow = _data as Hashtable;
			foreach(DictionaryEntry entry in entryRow)
			{
				tail = string.Empty;
				if( entry.Value.GetType() == typeof(ArrayList) ){
					tail = " count=" + ( entry.Value as ArrayList ).Count;
				}
				
				LHDebug.Log( "[" + entry.Key.ToString() + "] = " + entry.Value.ToString() + tail );
			}
		}
	}
	
	#endregion
}
