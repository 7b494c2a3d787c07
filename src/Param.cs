/*
 * Declares enums and static tuning values shared by the data classes. Calc selects the arithmetic
 * in BuffMaster.getEffect and SkillMaster.getEffect. ElementMaster.attackRate switches on Element.
 * MonsterMaster adds ENEMY_CORRECTION to enemy ids and enemy param ids.
 */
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
		ATK_DELAY,
		HEAL_WAIT,
	}

	public enum Personality	//性格
	{
		NORMAL,
	}
	
	public enum CharaType	//キャラタイプ
	{
		UNIT,
		ENEMY,
		PC = UNIT,
	}
	
	public enum Element	//属性
	{
		/// <summary>
		/// ElementMaster.attackRate handles only these three values. Any added element would get a
		/// rate of 0 there.
		/// </summary>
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
	
	public enum SkillType
	{
		NONE,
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
		/// <summary>
		/// These aliases share values with the names above, so one switch cannot list both an alias
		/// and its base as cases.
		/// </summary>
		Item_Up_Atk1 = COST,
		Item_Up_Atk2 = ATTACK,
		HEAL_UP = COST,
		FREEZE = ATTACK,
		Bomb_1 = BOMB,
		Bomb_2 = BOMB5,
		STUMP = HEART,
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
        CLEAR_STAGE,
    }
	
	public enum MailCheckStatus
	{
		OK,
		ERR_EMPTY,
		ERR_FORMAT,
		NO_ERROR = OK,
		SEND_MESSAGE = OK,
		ERROR_EMPTY = ERR_EMPTY,
		NONE_TITLE_MESSAGE = ERR_EMPTY,
		ERROR_MAIL = ERR_FORMAT,
		MAIL_ADDRESS_ERROR = ERR_FORMAT,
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
		ONLY_FRAME,
		NO_USED = OK,
		SUCCESS = OK,
		}

        // ボムアイテムの上限
    public static int ITEM_BOMB_MAX = 99;

    // エネミー補正値
    public static int ENEMY_CORRECTION = 10000;

    // メインステージ
    public static int STAGE_MAINID = 1;

    // 回復時間.
    public static int ReCoverTime = 10;

    /// <summary>
    /// Has no initializer, so it stays null until something assigns it.
    /// </summary>
    public static int[] UnitId;
}
