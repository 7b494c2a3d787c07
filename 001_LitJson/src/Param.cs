using UnityEngine;

public class Param
{
	public enum CharaState	//キャラステイト
	{
		WAIT,
		WALK,
		ATK_WAIT,
		ATK,
		ATK_ECHO,
		DAMAGE,
		DEFEATED,
		DEAD,
		STOCK,
		SELL,
		GOAL,
	}

	public enum Personality	//性格
	{
		NORMAL,
	}
	
	public enum CharaType	//キャラタイプ
	{
		UNIT,
		ENEMY,
	}
	
	public enum Element	//属性
	{
		NORMAL,
		FLY,
		MAGIC,
	}
	
	public enum StatusId	//ステータス
	{
		HP,
		MAXHP,
		ATK,
		DEF,
		MOVE,
		ASPD,
		RANGE,
	}
	
	public enum BuffType	//バフタイプ
	{
		CHANGE,
		DURATION,
	}
	
	public enum Calc	//演算子
	{
		PLUS,
		MINUS,
		MULTIPLY,
		DIVIDE,
		STRAIGHT,
	}
	
	public enum MoveType
	{
		WALK,
		FLY,
	}
	
	public enum Items
	{
		COST,
		ATTACK,
		BOMB,
		BOMB5,
		HEART,
		MAX,
	}
	
	public enum ItemsGPCoin
	{
		GP,
		Coin,
	}

    public enum FlurryPoint
    {
        NEW_INSTALL,
        ACTIVE_USER,
        ITEM_BUY,
        COIN_BUY,
        STAGE_PROGRESS,
    }
	
	public enum MailCheckStatus
	{
		OK,
		ERR_EMPTY,
		ERR_FORMAT,
	}
	
	public enum LoginAfterProcess
	{
		NORMAL,
		FACEBOOKID_SAME,
		FACEBOOKID_NOSAME,
		DELDATA_DEL_YES,
		DELDATA_DEL_NO,
	}

	public enum PresentStatus
	{
		OK,
		CODEERROR,
		CODEGETTED,
		COINMAX,
		}

        // ボムアイテムの上限
    public static int ITEM_BOMB_MAX = 99;

    // エネミー補正値
    public static int ENEMY_CORRECTION = 10000;

    // メインステージ
    public static int STAGE_MAINID = 1;

    // 回復時間.
    public static int ReCoverTime = 10;

    public static int[] UnitId;
}
