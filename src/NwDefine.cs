/*
 * Shared network settings: static switches that the command classes read to decide whether to
 * contact the server, retry settings, a key, and the path string each command sends as its
 * endpoint.
 */
using UnityEngine;


public class NwDefine : MonoBehaviour
{
	public static bool IS_DEBUG_VIRTUAL_FACEBOOK = false;

	/// <summary>
	/// When false, every download coroutine shown here ends before any request is built.
	/// </summary>
	public static bool IsLoadFromNetwork = true;
	public static bool isResourceDownload = true;
	
	// 再試行間隔時間
	public static float RETRY_TIME = 1.0f;
	
	// 最大試行回数
	public static int RETRY_MAX_CNT = 2;
	
	// キー
	public static string SECRET_KEY = "YOUR_SECRET_KEY";

	public static string CMD_CONNECT = "/login/token/";
	public static string CMD_LOGIN_NEW = "/login/new";
	public static string CMD_LOGIN_RESTORE = "/login/restore";
	public static string CMD_LOGIN_OLD = "/login/old";
	public static string CMD_LOGIN_NOFBID = "/login/nofacebook";
	public static string CMD_UPDATE_DATA = "/update/userdata/";
	public static string CMD_UPDATE_SCORE = "/update/refreshscore/";
	public static string CMD_UPDATE_PUSH = "/update/refreshpush/";
	public static string CMD_UPDATE_USEITEM = "/update/useitem/";
	public static string CMD_UPDATE_SENDMAIL = "/update/inquiry/";
	public static string CMD_UPDATE_MAGZINE = "/magazine/presentcode/";
	public static string CMD_HEART_SENT = "/heart/sent/";
	public static string CMD_HEART_ACCEPT = "/heart/accept/";
	public static string CMD_GET_RESTORE = "/get/restore/";
	public static string CMD_GET_FRIENDS = "/get/friendingame/";
	public static string CMD_GET_SCORESORT = "/get/scoresort/";
	public static string CMD_GET_COIN = "/get/coin/";
	/// <summary>
	/// CMD_PAYMENT is const, unlike the other paths, so its value is compiled into each caller and
	/// cannot be reassigned at run time.
	/// </summary>
	public const string CMD_PAYMENT = "/payment/ios/";
	
}
