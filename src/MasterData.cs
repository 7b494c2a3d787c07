/*
 * Defines the master-data record types, each deriving from the empty MasterData base and naming
 * its source table through a static DataName, plus the logic that reads those records. MapMaster
 * owns a dictionary of HexMaster cells keyed by map position and drives each cell's enemy-route
 * and unit-placement state: setNextHexData writes planned distances, setCurrHexData promotes them
 * to current, and isSetAppointUnit followed by setAppointUnit or resetAppointUnit reserves and
 * then commits or drops unit cells. MonsterMaster is built from a UnitMaster or EnemyMaster and
 * pulls per-level ParamMaster rows from DataBase. BuffMaster and SkillMaster change a base stat by
 * their Param.Calc operator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MasterData
{
	public MasterData() {}
}

/** アニメマスタ */
public class AnimMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_anim"; } }

	//--------------
	//--- Data   ---
	//--------------
	public int		masterId      { get; set; }	/**	アニメID	*/
	public string	animName      { get; set; }	/**	アニメ名	*/
	public Vector2	charaSize     { get; set; }	/**	キャラクターのサイズ	*/
	public Vector2	spritePos     { get; set; }	/**	パーティクルの位置	*/
	public Vector2	diffPos       { get; set; }	/**	衝突判定の座標補正	*/
	public Vector2	collisionPos  { get; set; }	/**	衝突判定矩形の大きさ	*/
	public Vector2	targetPos     { get; set; }	/**	ターゲットの座標補正	*/
	public Vector2	barPos        { get; set; }	/**	ゲージ位置	*/
	public int 		floorId       { get; set; }	/**	フロアID	*/
	public float 	objScale      { get; set; }	/**	ゲームオブジェクトの拡縮率	*/
	public bool 	moveFlag      { get; set; }	/**	Movementに画像がある	*/
	public Vector2	moveDistance  { get; set; }	/**	移動する際の画像に合わせた移動量(Pixel)	*/
	public int		moveFrame     { get; set; }	/**	移動する際の画像に合わせた移動Frame数	*/
	
	//--------------
	//--- Method ---
	//--------------
}

/** バフマスタ */
public class BuffMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_buff"; } }
	
	//--------------
	//--- Data   ---
	//--------------
	public int 			masterId    	{ get; set; }	/**	バフマスタID	*/
	public string	 	name        	{ get; set; }	/**	バフ名	*/
	public string	 	enName      	{ get; set; }	/**	バフ名	*/
	public int  		priority    	{ get; set; }	/**	バフの優先度	*/
	public int			category		{ get; set; }	/**	バフのカテゴリ	*/
	public string		effectName		{ get; set; }	/**Effect画像ファイル名	*/
	public Color		effectColor		{ get; set; }	/**Effectの色値	*/
	public Param.BuffType type    		{ get; set; }	/**	バフの種類	*/
	public Param.StatusId status  		{ get; set; }	/**	対象のステータスID	*/
	public float		effect			{ get; set; }	/**	発生効果(Const)	*/
	public Param.Calc	calc    		{ get; set; }	/**	式	*/
	public int	 		parFrame    	{ get; set; }	/**	発生フレーム(共通)	*/
	public int			isRepeat		{ get; set; }	/**	1フレームOFFから再度起動	*/
	public string		text			{ get; set; }	/**	バフの説明	*/
	
	//--------------
	//--- Method ---
	//--------------
	/** [public] バフマスタデータからバフ種別・演算子による効果量を取得
	 * @param 		inBaseEffect 		変更前のステータス
	 * @return  	バフによって増減する変化量
	 */
	public int getEffect(int inBaseEffect)
	{
		// Returns a delta to add to the base stat, not the new stat. Example: MULTIPLY with effect
		// 1.5 on base 100 gives (int)150 - 100 = 50, and STRAIGHT with effect 80 on base 100 gives
		// -20, so adding the delta lands on 80. A calc outside the five cases returns 0.
		int	tempEffect = 0;
		switch (calc) {
		case Param.Calc.PLUS:		tempEffect = (int)effect;		break;
		case Param.Calc.MINUS:		tempEffect = (int)-effect;		break;
		case Param.Calc.MULTIPLY:	tempEffect = (int)(inBaseEffect * effect) - inBaseEffect;	break;
		// The int base is divided by the float effect, so the division happens in float before
		// truncation: base 100 with effect 3 gives (int)33.33 - 100 = -67.
		case Param.Calc.DIVIDE:		tempEffect = (int)(inBaseEffect / effect) - inBaseEffect;	break;
		case Param.Calc.STRAIGHT:	tempEffect = (int)effect - inBaseEffect;	break;			/** 現在値から、指定値になるように変化させる	*/
		}
		return tempEffect;
	}
}

/** コインアイテムマスタ */
public class CoinMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_coin"; } }
	
	//--------------
	//--- Data   ---
	//--------------
	public int item_id 			{ get; set; }	/**	主キー：コインID(Int)	*/
	public int carrier 			{ get; set; }	/**	課金キャリア(ENUM)	*/
	public int masterId 		{ get; set; }	/**	アイテムID(ENUM)	*/
	public string item_name		{ get; set; }	/**	アイテム名（日本語）	*/
	public string item_en_name 	{ get; set; }	/**	アイテム名（英語）	*/
	public int is_monetize 		{ get; set; }	/**	有料、無料区分	*/
	public int price 			{ get; set; }	/**	通貨コインの場合のdollar単価	*/
	public int effect_value 	{ get; set; }	/**	効果値（個数）	*/
	public string product_id 	{ get; set; }	/**	プロダクトID（iPhone・iPad用）	*/
	public string text_01 		{ get; set; }	/**	ショップ説明	*/

	//--------------
	//--- Method ---
	//--------------
}

/** アプリ属性異常マスタ */
public class ElementMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_element"; } }
	
	//--------------
	//--- Data   ---
	//--------------
	public int	masterId		{ get; set; }	/**	属性マスタID	*/
	public int	normalAtkElement{ get; set; }	/**	通常攻撃属性	*/
	public int	flyAtkElement	{ get; set; }	/**	飛行攻撃属性	*/
	public int	magicAtkElement	{ get; set; }	/**	魔法攻撃属性	*/
	
	//--------------
	//--- Method ---
	//--------------
	public float attackRate(Param.Element atkElementId)
	{
		// Element rates are stored as whole percentages and returned as a fraction, so a
		// magicAtkElement of 150 yields 1.5. An element outside the three cases yields 0.
		float	percent = 0.0f;
		switch (atkElementId)
		{
			case Param.Element.NORMAL:	percent = normalAtkElement;	break;	/**通常攻撃属性	*/
			case Param.Element.FLY:		percent = flyAtkElement;		break;	/**飛行攻撃属性	*/
			case Param.Element.MAGIC:	percent = magicAtkElement;		break;	/**魔法攻撃属性	*/
		}
		
		return percent / 100;
	}
}

/** エネミーマスタ */
[System.Serializable]
public class EnemyMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_enemy"; } }
	
	//--------------
	//--- Data   ---
	//--------------
	public int			masterId		{ get; set; }	/**	エネミーマスタ	*/
	public	string		masterName		{ get; set; }	/**	エネミー名	*/
	public string		enMasterName	{ get; set; }	/**	エネミー名	*/
	public	int			paramId			{ get; set; }	/**	初期パラメータ	*/
	public	int			maxLevel		{ get; set; }	/**	最大レベル	*/
	public	string		text			{ get; set; }	/**	説明	*/
	
	//--------------
	//--- Method ---
	//--------------
	
}

/** フロアマスタ */
public class HexMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_hex"; } }
	
	//--------------
	//--- Data   ---
	//--------------
	public int					masterId		{ get; set; }	/**	マップ毎のデータID <u>FloorId * 100 + 座標</u>	*/
	public Vector2				mapPos			{ get; set; }	/**	マップ上での座標	*/
	public int      			floorId			{ get; set; }	/**	フロアマスタID	*/
	public MapManager.FloorType floorType		{ get; set; }	/**	フロアタイプ	*/
	public int					currDist		{ get; set; }	/**	f(x)からの距離	*/
	public int					nextDist		{ get; set; }	/**	f(x + 1)からの距離	*/
	public int					skyDist			{ get; set; }	/**	f(x - skyTime + 1)からの距離	*/
	public MapManager.FloorDir	currDir			{ get; set; }	/**	f(x)からの方向	*/
	public MapManager.FloorDir	nextDir			{ get; set; }	/**	f(x + 1)からの方向	*/
	public MapManager.FloorDir	skyDir			{ get; set; }	/**	f(x - skyTime + 1)からの方向	*/
	public bool					isUnit			{ get; set; }	/**	ユニット設置矩形フラグ	*/
	public bool					isAppointUnit	{ get; set; }	/**	ユニット確保矩形フラグ	*/
	public UnitData				unitData		{ get; set; }	/**	ユニットデータ	*/
	public Vector2				unitBasePos		{ get; set; }	/**	設置ユニットの基準座標	*/
	
	/* 矩形チップのタイプ*/
	public int type {
		// Decodes a two-digit chip code: the ones digit becomes floorId and the tens digit picks
		// the floor type. Example: 12 gives floorId 2 and START, and 3 gives floorId 3 and
		// ONLY_UNIT. A tens digit of 0 with a ones digit above 3, or a tens digit above 2, leaves
		// floorType as it was. For START and GOAL cells the ones digit is what
		// MapMaster.setHexData uses as the key of startPos or goalPos.
		set {
			floorId = value % 10;
			
			switch (value / 10)
			{
				case 0:
					switch (floorId)
					{
					case 0:
						floorType = MapManager.FloorType.KEEP_OUT;
						break;
					case 1:
						floorType = MapManager.FloorType.ONLY_ENEMY;
						break;
					case 2:
						floorType = MapManager.FloorType.EVERYONE;
						break;
					case 3:
						floorType = MapManager.FloorType.ONLY_UNIT;
						break;
					}
					break;
				case 1:
					floorType = MapManager.FloorType.START;
					break;
				case 2:
					floorType = MapManager.FloorType.GOAL;
					break;
			}
		}
	}
	
	//--------------
	//--- Method ---
	//--------------
	/** [public] 座標フランのデータをリセット	*/
	public void init()
	{
		// Seeds currDist from the floor type: -2 for KEEP_OUT and ONLY_UNIT, -1 for the other
		// enterable cells and 0 for GOAL; isNextEnemyRoot treats any negative nextDist as off the
		// route.
		switch (this.floorType) {
		case MapManager.FloorType.KEEP_OUT:		this.currDist = -2;	break;
		case MapManager.FloorType.ONLY_ENEMY:	this.currDist = -1;	break;
		case MapManager.FloorType.EVERYONE:		this.currDist = -1;	break;			/** スタート・ゴール点で反応しない方法がある可能性	 */
		case MapManager.FloorType.ONLY_UNIT:	this.currDist = -2;	break;
		case MapManager.FloorType.START:		this.currDist = -1;	break;			/** スタート・ゴール点で反応しない方法がある可能性	*/
		case MapManager.FloorType.GOAL:			this.currDist =  0;	break;
		}


		// Next and sky distances start equal to the current one, so a fresh cell reads the same
		// through all three.
		this.nextDist		= this.currDist;
		this.skyDist		= this.currDist;
		
		this.isUnit			= false;
		this.isAppointUnit	= false;
		this.unitData		= null;
		// (-1,-1) marks a cell with no placed unit; releaseUnitData writes the same value.
		this.unitBasePos	= new Vector2(-1.0f, -1.0f);
	}
	
	/** [public] 次の座標で反応させない座標プランを予約済みなら、プラン解除	*/
	public void resetNext()
	{
		// Only positive reservations are cleared, so GOAL cells at 0 and blocked cells at -1 or -2
		// keep their values, and a cleared cell reads -1, which is off the route.
		if (nextDist > 0)
		{
			nextDist = -1;
		}
	}
	/**	[public] 次の座標プランを取得。矩形上にユニットあるいは、矩形を予約してるユニットがいる場合は、(-3)	*/
	public int getNext()
	{
		// -3 differs from the -1 and -2 values init sets, so an occupied or reserved cell reads
		// differently from a blocked or unreached one.
		if ( isUnit || isAppointUnit )
		{
			return -3;
		}
		return nextDist;
	}
	
	/** [public] 敵の移動圏内に、ユニットを配置できるかどうか	 */
	public bool isSetUnit()
	{
		// Placement needs an EVERYONE or ONLY_UNIT floor and no unit placed or reserved there;
		// distances are not checked. A floor type outside the listed cases also goes on to the
		// occupancy check.
		switch (floorType) {
		case MapManager.FloorType.KEEP_OUT: 	return false;
		case MapManager.FloorType.ONLY_ENEMY: 	return false;
		case MapManager.FloorType.START: 		return false;
		case MapManager.FloorType.GOAL: 		return false;
		case MapManager.FloorType.EVERYONE:
		case MapManager.FloorType.ONLY_UNIT:
			break;
		}
		
		if ( isUnit || isAppointUnit )
			return false;

		return true;
	}
	
	/** [public] 敵の移動圏内	 */
	public bool isNextEnemyRoot()
	{
		// A cell is on the next enemy route when its floor lets enemies in (anything but KEEP_OUT
		// and ONLY_UNIT), it holds or reserves no unit, and its nextDist is 0 or more.
		switch (floorType) {
		case MapManager.FloorType.KEEP_OUT:		return false;
		case MapManager.FloorType.ONLY_ENEMY:
		case MapManager.FloorType.START:
		case MapManager.FloorType.GOAL:
		case MapManager.FloorType.EVERYONE:
			break;
		case MapManager.FloorType.ONLY_UNIT:	return false;
		}

		if ( isUnit || isAppointUnit )
			return false;

		if (nextDist < 0)
			return false;

		return true;
	}
}

/** アイテムマスタ */
public class ItemMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_item"; } }
	
	//--------------
	//--- Data   ---
	//--------------
	public int		masterId		{ get; set; }	/**	アイテムID	*/
	public string	itemName		{ get; set; }	/**	アイテム名	*/
	public int		is_monetize 	{ get; set; }	/**	有料、無料区分	*/
	public int		price 			{ get; set; }	/**	通貨ジェムの場合のgem単価	*/
	public float	effect_value 	{ get; set; }	/**	効果値（個数）	*/
	public string	text			{ get; set; }	/**説明	*/
	
	//--------------
	//--- Method ---
	//--------------
}

/** マップマスタ */
public class MapMaster : MasterData
{
	//--------------
	//--- Data   ---
	//--------------
	private Dictionary<Vector2, HexMaster>	_hexDatas = new Dictionary<Vector2, HexMaster>();	/**	マップの各座標フランのデータ	*/
	
	/// <summary>
	/// Both maps are keyed by the cell's floorId, the ones digit of its type code, so two START
	/// cells (or two GOAL cells) sharing that digit make setHexData throw.
	/// </summary>
	public Dictionary<int, Vector2> startPos  = new Dictionary<int, Vector2>();		/**	スタート地点	*/
	public Dictionary<int, Vector2> goalPos = new Dictionary<int, Vector2>();		/**	ゴール地点	*/
	/// <summary>
	/// Positions reserved by the last successful isSetAppointUnit, consumed by setAppointUnit or
	/// cleared by resetAppointUnit; element 0 becomes the base position of the placed unit.
	/// </summary>
	public Vector2[]				appointPos = new Vector2[]{};	/**	矩形予約位置	*/
	
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_map"; } }
		

	public int		masterId { get; set; }	/**	マップID	*/
	public string	bgImgName { get; set; }	/**	マップの背景画像名	*/
	public Vector2	blockSize { get; set; }	/**	矩形サイズ	*/
	public Vector2	blockNum { get; set; }	/**	矩形数	*/
	public float		maxCameraSize { get; set; }	/**	カメラの最大倍率	*/
	public float		minCameraSize { get; set; }	/**	カメラの最小倍率	*/
	public float		initCameraSize { get; set; }	/**	カメラの初期倍率	*/
	public Vector2	cameraStartPos { get; set; }	/**	カメラの初期位置	*/
	public Vector2	limitPos { get; set; }		/**	スワイプ可能範囲	*/
	public string	blockImgName { get; set; }	/**	ブロックの画像名	*/

	//--------------
	//--- Method ---
	//--------------
	/** [public] 座標フランのデータをリセット	*/
	public void init()
	{
		// Resets every cell, which also clears all placed and reserved unit flags, but leaves
		// appointPos as it was.
		foreach ( HexMaster hexMaster in _hexDatas.Values )
		{
			hexMaster.init();
		}
	}
	
	/** [public] 座標フラン毎のデータを追加	*/
	public void setHexData(HexMaster hexData)
	{
		// Start and goal positions are indexed when the cell is added, so its floorType must
		// already be set through type beforehand.
		_hexDatas.Add(hexData.mapPos, hexData);
		
		if ( hexData.floorType == MapManager.FloorType.START )
		{
			startPos.Add( hexData.floorId, hexData.mapPos );
		}
		else if ( hexData.floorType == MapManager.FloorType.GOAL )
		{
			goalPos.Add( hexData.floorId, hexData.mapPos );
		}
	}
	
	/** [public] 予約されている矩形をリセット	*/
	public void resetNextHexData()
	{
		// Clears every positive next-route reservation, typically before a new route is written
		// cell by cell with setNextHexData.
		foreach ( HexMaster hexMaster in _hexDatas.Values )
		{
			hexMaster.resetNext();
		}
	}
	
	/** [public] 座標フラン毎のデータを取得	*/
	public HexMaster getHexData(Vector2 mapPos)
	{
		// Returns null rather than throwing for a position with no cell.
		if( !_hexDatas.ContainsKey(mapPos) )
		{
			return null;
		}
	
		return _hexDatas[mapPos];
	}
	
	/** [public] 敵の移動経路矩形を予約	*/
	public void setNextHexData(Vector2 mapPos, int inDistance, MapManager.FloorDir inDir)
	{
		HexMaster hexMaster = getHexData(mapPos);
		
		// A write to a position outside the map is ignored without any signal to the caller.
		if( hexMaster == null )
		{
			return;
		}
			
		hexMaster.nextDist = inDistance;
		hexMaster.nextDir = inDir;
	}
	
	/** [public] 予約された矩形を確保	*/
	public void setCurrHexData()
	{
		// Promotes the plan without touching sky values.
		this.setCurrHexData(false);
	}
	public void setCurrHexData(bool isInit)
	{
		// Copies next distance and direction into current for every cell; with isInit true the
		// same plan also overwrites the sky distance and direction, otherwise those keep their
		// earlier values.
		foreach ( HexMaster hexMaster in _hexDatas.Values )
		{
			hexMaster.currDist = hexMaster.nextDist;
			hexMaster.currDir = hexMaster.nextDir;
			if (isInit == true)
			{
				hexMaster.skyDist = hexMaster.nextDist;
				hexMaster.skyDir = hexMaster.nextDir;
			}
		}
	}
	
	/** [public] 配置予定ユニットがいる座標すべてが配置可能な座標なら確保する	*/
	public bool isSetAppointUnit(Vector2[] inMapPos)
	{
		// Any earlier reservation is dropped first, then cells are reserved one by one. On the
		// first cell failing isSetUnit, appointPos is shrunk to the i cells already reserved so
		// resetAppointUnit unmarks exactly those and nothing stays reserved. Example: A, B, C with
		// B occupied reserves A, shrinks to [A], unmarks A and returns false. A repeated position
		// also fails, since its first copy already set isAppointUnit.
		resetAppointUnit();
		appointPos = new Vector2[inMapPos.Length];
		
		for( int i=0; i<inMapPos.Length; i++)
		{
			// 基準座標が指定座標に配置可能かどうか
			if( getHexData(inMapPos[i]).isSetUnit() == false )
			{
				System.Array.Resize(ref appointPos, i);
				resetAppointUnit();
				return false;
			}
			
			getHexData(inMapPos[i]).isAppointUnit = true;
			appointPos[i] = inMapPos[i];
		}

		return true;
	}
	/** [public] 配置予定ユニットがいる座標を記録	*/
	public void setAppointUnit(UnitData inUnitData)
	{
		// Commits the reservation: every reserved cell becomes occupied by the same UnitData and
		// records appointPos[0], the first position passed to isSetAppointUnit, as the unit's base
		// position. With nothing reserved it only resets appointPos.
		for ( int i = 0; i < appointPos.Length; i++ )
		{
			getHexData(appointPos[i]).isAppointUnit = false;
			getHexData(appointPos[i]).isUnit = true;
			getHexData(appointPos[i]).unitData = inUnitData;
			getHexData(appointPos[i]).unitBasePos = appointPos[0];
		}

		appointPos = new Vector2[0];
	}
	/** [public] 配置予定ユニットがいる座標を削除	*/
	public void resetAppointUnit()
	{
		// Unmarks only cells listed in appointPos; cells whose units were already committed keep
		// isUnit.
		for ( int i = 0; i < appointPos.Length; i++ )
		{
			getHexData(appointPos[i]).isAppointUnit = false;
		}

		appointPos = new Vector2[0];
	}
	
	/** [public] 敵の移動経路を入力した矩形を通るかどうか(周囲４矩形一つでも通ればOK)	*/
	public bool isNextEnemyRoot(Vector2 inMapPos)
	{
		// Returns true if the cell or any of its four orthogonal neighbours lies on the next enemy
		// route. The centre cell is read through the dictionary indexer, which throws
		// KeyNotFoundException for a position off the map, while absent neighbours are simply
		// skipped.
		if ( _hexDatas[inMapPos].isNextEnemyRoot() ) 
		{
			return true;							//--- 現矩形 ---
		}

		if ( isNextEnemyRootAndExisted(new Vector2(inMapPos.x - 1, inMapPos.y)) ) {return true;}	//--- 上矩形 ---
		if ( isNextEnemyRootAndExisted(new Vector2(inMapPos.x, inMapPos.y - 1)) ) {return true;}	//--- 左矩形 ---
		if ( isNextEnemyRootAndExisted(new Vector2(inMapPos.x, inMapPos.y + 1)) ) {return true;}	//--- 右矩形 ---
		if ( isNextEnemyRootAndExisted(new Vector2(inMapPos.x + 1, inMapPos.y)) ) {return true;}	//--- 下矩形 ---
			
		return false;
	}
	/** [public] 矩形が存在し、通過するなら評価 */
	public bool isNextEnemyRootAndExisted(Vector2 inMapPos)
	{
		if( _hexDatas.ContainsKey(inMapPos) == false )
		{
			return false;
		}
		
		if( _hexDatas[inMapPos].isNextEnemyRoot() == false )
		{
			return false;
		}
		
		return true;
	}
	
	/** [public] 指定された矩形に置いてあるユニットを削除する */
	public void releaseUnitData(Vector2[] inMapPos)
	{
		// Clears occupancy and reservation on each listed cell and restores the (-1,-1) base
		// position init uses; route distances are left as they are.
		for( int i=0; i<inMapPos.Length; i++)
		{
			getHexData(inMapPos[i]).isAppointUnit = false;
			getHexData(inMapPos[i]).isUnit = false;
			getHexData(inMapPos[i]).unitData = null;
			getHexData(inMapPos[i]).unitBasePos = new Vector2(-1.0f, -1.0f);
		}
	}
}

[System.Serializable]
public class MonsterMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_monster"; } }
	/// <summary>
	/// Must be set before masterId, because the masterId setter reads it; both constructors assign
	/// it first.
	/// </summary>
	public bool isUnit { get; set; }							/**	ユニットかエネミーか	*/

	//--------------
	//--- Data   ---
	//--------------
	private int		_masterId		{ get; set; }		/**	モンスターマスタ	*/
	public int		masterId		{
		get { return _masterId; }
		// Enemy ids are stored as the given value plus Param.ENEMY_CORRECTION, while unit ids are
		// stored unchanged.
		set { _masterId = isUnit ? value : value + Param.ENEMY_CORRECTION; }
	}

	public string		masterName		{ get; set; }	/**	モンスター名	*/
	public string		enMasterName	{ get; set; }	/**	モンスター名	*/
	public string		skillName		{ get; set; }	/**	モンスタースキル名	*/
	public int			unitType		{ get; set; }	/**	ユニット種別	*/
	public int			maxLevel		{ get; set; }	/**	最大レベル	*/
	public string		text			{ get; set; }	/**	説明	*/
	public int			ticket_price	{ get; set; }	/**	ガチャから排出された時のgem換金額	*/
	public int			order			{ get; set; }	/**	ユニット図鑑内での表示順位	*/
	
	public Dictionary<int, ParamMaster>	paramData	{ get; set; }		/**	パラメータデータ[レベル]	*/

	//------------------------------------------
	// Unit
	//------------------------------------------
	public MonsterMaster(UnitMaster inData)
	{
		this.isUnit	= true;
		this.masterId = inData.masterId;

		this.masterName = inData.masterName;
		this.enMasterName = inData.enMasterName;
		this.unitType = inData.unitType;
		this.maxLevel = inData.maxLevel;
		this.text = inData.text;
		this.ticket_price = inData.ticket_price;
		this.order = inData.order;
		
		this.paramData = new Dictionary<int, ParamMaster>();

		// Param rows are keyed paramId * 100 + level, loaded from level 1 until a row is missing
		// or maxLevel rows are read. Example: paramId 7 with maxLevel 3 reads keys 701, 702 and
		// 703; the post-increment compares level before it grows, so at level 3, 3 >= 3 breaks. A
		// maxLevel of 0 still loads level 1.
		int level = 1;
		while( DataBase.IsExistMasterData( DataBase.MasterNames.MASTER_PARAM, inData.paramId*100+level ) )
		{
			paramData.Add( level, (ParamMaster)DataBase.GetMasterData( DataBase.MasterNames.MASTER_PARAM, inData.paramId*100+level ) );

			if( level++ >= this.maxLevel )
			{
				break;
			}
		}
	}
	
	//------------------------------------------
	// Enemy
	//------------------------------------------
	public MonsterMaster(EnemyMaster inData)
	{
		this.isUnit	= false;
		this.masterId = inData.masterId;
		
		//--- パラメータ読み込み ---
		this.masterName = inData.masterName;
		this.enMasterName = inData.enMasterName;
		this.text = inData.text;
		this.ticket_price = -1;
		this.order = 0;
		
		this.paramData = new Dictionary<int, ParamMaster>();

		// Enemy rows sit in the same param table offset by Param.ENEMY_CORRECTION and load until
		// the first missing level with no maxLevel cap, though getParamData only ever reads level
		// 1 for enemies.
		for( int i=1; DataBase.IsExistMasterData( DataBase.MasterNames.MASTER_PARAM, Param.ENEMY_CORRECTION+inData.paramId*100+i ); i++ )
		{
			paramData.Add( i, (ParamMaster)DataBase.GetMasterData( DataBase.MasterNames.MASTER_PARAM, Param.ENEMY_CORRECTION+inData.paramId*100+i ) );
		}
	}

	//--------------
	//--- Method ---
	//--------------
	/**	[public] パラメータを取得	*/
	public ParamMaster getParamData(int inLevel)
	{
		// Enemies always get their level-1 row whatever level is asked; a missing level logs a
		// warning and returns null instead of throwing.
		if ( !this.isUnit)
		{
			inLevel = 1;
		}

		if( !paramData.ContainsKey( inLevel ) )
		{
			Debug.LogWarning(String.Format("-- Not found paramData:{0}[{1}] --", masterName, inLevel));
			return null;
		}

		return this.paramData[inLevel];
	}
}

public class ParamMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string UnitDataName { get { return "m_unit_param"; } }
	public static string EnemyDataName { get { return "m_enemy_param"; } }
	
	//--------------
	//--- Data   ---
	//--------------
	public int			masterId			{ get; set; }	/**	パラメータマスタ	*/
	public int			paramId				{ get; set; }	/**	パラメータID	*/
	public int			level				{ get; set; }	/**	レベル	*/
	public int			dotId				{ get; set; }	/**	ドットID	*/
	public int			animId				{ get; set; }	/**	アニメID	*/
	public int			baseAtk				{ get; set; }	/**	Atk基本値	*/
	public int			baseAtkWait			{ get; set; }	/**	攻撃後硬直時間	*/
	public int			baseAspd			{ get; set; }	/**	Atk揺らぎ	(Atk基本値±@)	*/
	public int			baseRange			{ get; set; }	/**	攻撃範囲	*/
	public int			buyCost				{ get; set; }	/**	購入コスト	*/
	public int			sellCost			{ get; set; }	/**	販売コスト	*/
	public int			defaultSkillId		{ get; set; }	/**	デフォルトスキルID	*/
	public string		skillDispName		{ get; set; }	/**	デフォルトスキル表示名	*/
	public int			atkStarNum			{ get; set; }	/**	攻撃星数	*/
	public int			baseHp				{ get; set; }	/**	HP基本値	*/
	public int			riseHp				{ get; set; }	/**	 HP補正	*/
	public int			baseDef				{ get; set; }	/**	Def基本値	*/
	public int			riseDef				{ get; set; }	/**	 Def補正	*/
	public int			baseMove			{ get; set; }	/**	移動力	*/
	public int[]		damageTypes			{ get; set; }	/**	被ダメージタイプ	*/
	public Param.MoveType	moveType		{ get; set; }	/**	移動タイプ	*/
	public Param.Element	element			{ get; set; }	/**	属性	*/
	public int[]		registBuffId		{ get; set; }	/**	最初から装備しているバフIDのリスト	*/
	
	//--------------
	//--- Method ---
	//--------------
}

[System.Serializable]
public class PowerUpMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "powerup"; } }

	//--------------
	//--- Data   ---
	//--------------
	/** ID：ユニットテーブルのIDをマスターに再利用 */
	public int id { get; set; }		
	/** パワー倍率名 */
	public string name { get; set;}
	/** パワー率：1% */
	public int level_1 { get; set;}
	/** パワー率：2% */
	public int level_2 { get; set; }
	/** パワー率：3% */
	public int level_3 { get; set; }
	/** パワー率：4% */
	public int level_4 { get; set; }
	/** パワー率：5% */
	public int level_5 { get; set; }
	/** パワー率：6～9% */
	public int level_6 { get; set; }
	/** パワー率：10～14% */
	public int level_7 { get; set; }
	/** パワー率：15～19% */
	public int level_8 { get; set; }
	/** パワー率：20%～ */
	public int level_9 { get; set; }

	/// <summary>
	/// レベルに対応するパワー率を返す.
	/// </summary>
	/// <returns>The power score.</returns>
	/// <param name="level">Level.</param>
	public int GetPowerUpScore(int level)
	{
		// Levels 1 to 9 map onto the nine level columns; any other level, such as 0, a negative
		// value or 10 and above, returns 0.
		int score = 0;
		switch(level)
		{
			case 1:
				score = level_1;
				break;
			case 2:
				score = level_2;
				break;
			case 3:
				score = level_3;
				break;
			case 4:
				score = level_4;
				break;
			case 5:
				score = level_5;
				break;
			case 6:
				score = level_6;
				break;
			case 7:
				score = level_7;
				break;
			case 8:
				score = level_8;
				break;
			case 9:
				score = level_9;
				break;
		}
		return score;
	}
}

/** スキルマスタ */
public class SkillMaster : MasterData
{
	//--------------
	//--- Enum   ---
	//--------------
	public static string DataName { get { return "m_skill"; } }

	//-----------------
	//--- Skill If  ---
	//-----------------
	public enum SkillTarget
	{
		ONE_ENEMY, 	// 対単体
		SPLASH,		// 範囲 "単体"上の対象が大いに影響を受ける(100%)
		PIERCING,	// 貫通 "単体"上に重なるキャラにも影響を受ける(100%)
		CHANNERING, // 連鎖 "単体"上が一番影響を受け、影響範囲のうち、直近かつ弱い対象から影響を受ける(100%,50%,,,%,最低50%)
		CIRCLE,		// 範囲<円> 範囲"単体"上が一番影響を受け、影響範囲は弱くなる(100%,80%,,,%,最低20%)※DELAY20%
		SUPPORT,	// 自身
	}

	//--------------
	//--- Data   ---
	//--------------
	public int				masterId		{ get; set; }	/**	スキルID	*/
	public string			name			{ get; set; }	/**	スキル名	*/
	public string			enName			{ get; set; }	/**	スキル英語名	*/
	public int				type			{ get; set; }	/**	1:攻撃 2:範囲攻撃 3:貫通 4:連鎖 等	*/
	public string[] 		execEffectName	{ get; set; }	/**	実行エフェクト名(複数)	*/
	public string[] 		hitEffectName	{ get; set; }	/**	ヒットエフェクト名(複数)	*/
	public SkillTarget		target			{ get; set; }	/**	対象1:敵単体 2:敵範囲4,自身5	*/
	public int[]			damageTypes		{ get; set; }	/**	ダメージタイプ、ID以外も実装の可能性あり	*/
	public Param.Element	element			{ get; set; }	/**	属性	*/
	public Param.StatusId	status			{ get; set; }	/**	ステータスID {@link Param.StatusId}	*/
	public Param.Calc		calc			{ get; set; }	/**	計算	*/
	public float			effect			{ get; set; }	/**	効果値	*/
	public float			levelEffect		{ get; set; }	/**	Lv毎効果値	*/
	public int				range			{ get; set; }	/**	射程	*/
	public int				buffId			{ get; set; }	/**	バフID	*/
	public int				buffFrame		{ get; set; }	/**	バフ効果発動フレーム数	*/
	public int				levelBuffFrame	{ get; set; }	/**	バフ効果発動フレーム数(レベル用)	*/
	public string			text			{ get; set; }	/**説明	*/

	public BuffMaster buffData
	{
		get
		{
			// Looked up in DataBase on every read, so the result follows the current buffId.
			return (BuffMaster)DataBase.GetMasterData(DataBase.MasterNames.MASTER_BUFF, buffId);
		}
	}

	//--------------
	//--- Method ---
	//--------------
	/**	[public] ユニットスキルが攻撃スキルなら、	*/
	public bool isAttack()
	{
		// Every target except SUPPORT counts as an attack.
		bool	isAttackSkill = true;
		switch (target) {
		case SkillTarget.SUPPORT: isAttackSkill = false; break;
		}
		return isAttackSkill;
	}
	
	/**	[public] 複数攻撃可能なスキルか	*/
	public bool isMultiAttack()
	{
		// Only CIRCLE and SUPPORT return true; every other target, including SPLASH, PIERCING and
		// CHANNERING, returns false.
		bool	isMultiTarget = false;
		switch (target) {
		case SkillTarget.CIRCLE: isMultiTarget = true; break;
		case SkillTarget.SUPPORT:isMultiTarget = true; break;
		}
		return isMultiTarget;
	}

	/** [public] ステータス計算 */
	public int getEffect(int level, int inBaseEffect)
	{
		// Unlike BuffMaster.getEffect, this returns the new stat value, not a delta. The effect
		// grows linearly with level: effect 10 and levelEffect 2 at level 4 give 16, so PLUS on
		// base 100 returns 116 and MULTIPLY returns 1600. The float result is truncated to int,
		// and a calc outside the five cases returns 0.
		float tempEffect = 0;
		float effectData = this.effect + (level - 1) * this.levelEffect;

		switch (this.calc) {
		case Param.Calc.PLUS:		tempEffect = inBaseEffect + effectData;	break;
		case Param.Calc.MINUS:		tempEffect = inBaseEffect - effectData;	break;
		case Param.Calc.MULTIPLY:	tempEffect = inBaseEffect * effectData;	break;
		case Param.Calc.DIVIDE:		tempEffect = inBaseEffect / effectData;	break;
		case Param.Calc.STRAIGHT:	tempEffect = effectData;	break;	//--- 効果をそのままステータス値に ---
		}

		return (int)tempEffect;
	}
	
	/** [public] バフ発動タイミング計算 */
	public int getBuffFrame(int level)
	{
		// Same linear level scaling as getEffect: buffFrame 60 with levelBuffFrame 10 at level 3
		// gives 80, and level 1 returns buffFrame unchanged.
		return this.buffFrame + (level - 1) * this.levelBuffFrame;
	}
}
