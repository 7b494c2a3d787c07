/*
 * Holds build-wide settings read as statics: const client type, version and per-environment server
 * hosts, plus non-const statics for the online flag, frame rate, reference window size, swipe
 * timing, message speed and hashing salt, which code may change at runtime.
 */
using UnityEngine;

public class Config
{
	//コンパイル設定
	public const ClientType CLIENT_TYPE = ClientType.IOS;

	//クライアントバージョン
	public const string CLIENT_VERSION = "102";

	//バージョン毎に必要なFQDN
	public const string FQDN_DEVELOP = "http://203.0.113.38";
	public const string FQDN_SANDBOX = "http://203.0.113.38";
	public const string FQDN_PRODUCT = "http://production.example";

	//オンライン状態
	public static bool IS_CONNECT = false;

	//フレームレート
	public static float DEFAULT_FPS = 30.0f;

	//Window Size
	public static float WINDOW_SIZE_WIDTH = 960.0f;
	public static float WINDOW_SIZE_HEIGHT = 640.0f;

	//Swipe Time
	public static float SLIDE_TIME = 0.1f;
	public static float SLIDE_SPRING = 0.1f;
	public static float SLIDE_RESIST = 0.4f;

	//Message Speed
	public static float MESSAGE_DEFAULT_SPEED = 0.03f;

	//Salt
	public static string HASH_SALT = "HASH_SALT_PLACEHOLDER";
}
