/*
 * Pairs a monster's master record with a small persisted part. SaveMonsterData holds only the
 * grade level. Save writes it as JSON under the key d_monster in the slot given by uniqueId, and
 * Load reads it back and registers the instance with DataBase. Most properties read straight from
 * the master record. The level-taking methods read the parameter row for a given level, and the
 * attack values add a bonus from the grade level. Construct with a master id first, then call Load
 * to replace the default grade with stored data.
 */
using System.Collections.Generic;
using System;
using LitJson;

/**
 * 保存データモンスタークラス
 */
public class SaveMonsterData
{
	public int gradeLevel; // グレードレベル

	public SaveMonsterData()
	{
		this.gradeLevel = 1;
	}

	public SaveMonsterData( Dictionary<string, object> data )
	{
		// A missing key gives 1, the same as the default constructor; going through ToString lets
		// any boxed numeric value from the JSON parser be parsed, and a non-numeric value throws
		// FormatException.
		gradeLevel = ( data.ContainsKey( "gradeLevel" ) ) ? int.Parse( data[ "gradeLevel" ].ToString() ) : 1;
	}
}



/**
 * モンスタークラス
 */
public class MonsterData
{
	/// <summary>
	/// Only this object is written by Save, so it is the whole persisted state of a monster.
	/// </summary>
	private SaveMonsterData saveData;
	public MonsterMaster masterData { get; set; }	// 実体

	// クラス固有キー
	public static readonly string dataName = "d_monster";
	
	/// <summary>
	/// The monster starts at grade 1 until Load replaces saveData; every master-backed property
	/// dereferences masterData, so the lookup must find a record.
	/// </summary>
	public MonsterData(int inMasterId, int inUniqueId )
	{
		masterData = (MonsterMaster)DataBase.GetMasterData( DataBase.MasterNames.MASTER_MONSTER, inMasterId );
		uniqueId = inUniqueId;
		saveData = new SaveMonsterData();
	}

	public int masterId
	{
		get { return masterData.masterId; }
	}

	public string masterName
	{
		get { return masterData.masterName; }
	}

	public string enMasterName
	{
		get { return masterData.enMasterName; }
	}
	/// <summary>
	/// Also the slot number for Save, Load and DeleteData and the key under which Load registers
	/// the instance in DataBase.
	/// </summary>
	public int uniqueId { get; set; } // 識別番号(配置したインスタンスを見分けるため)	

	public string uniqueName 
	{ 
		get { return masterData.enMasterName; } // uniqueに読みにいくことが多いので変更した。
	}
	public int unitType
	{
		get { return masterData.unitType; }
	}
	public int maxLevel
	{
		get { return masterData.maxLevel; }
	}

	/// <summary>
	/// Stored in saveData rather than in a field, so grade changes are what Save persists.
	/// </summary>
	public int gradeLevel
	{
		get { return saveData.gradeLevel; } 
		set { saveData.gradeLevel = value; } 
	}

	/// <summary>
	/// These counters live outside saveData, so Save does not write them and Load does not restore
	/// them.
	/// </summary>
	public int destroyNum { get; set; } // 現在撃破数
	public int destroyTotal { get; set; } // 合計撃破数



	public string text
	{
		get {
			return masterData.text;
		}
	}

	public int ticket_price
	{
		get {
			return masterData.ticket_price;
		}
	}

	public int order
	{
		get {
			return masterData.order;
		}
	}

	/**
	 ****************************************************
	 * 表示ID取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int dotId( int inLevel )
	{
		// Each per-level getter fetches the parameter row for inLevel from the master and returns
		// one field of it.
		return masterData.getParamData( inLevel ).dotId;
	}

	/**
	 ****************************************************
	 * アニメーションID取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int animId( int inLevel )
	{
		return masterData.getParamData( inLevel ).animId;
	}

	/**
	 ****************************************************
	 * 属性情報取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public Param.Element element( int inLevel )
	{
		return masterData.getParamData( inLevel ).element;
	}

	/**
	 ****************************************************
	 * HP取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int hp( int inLevel )
	{
		// HPはレベル１のものから取得する仕様に変更。(インゲーム経由なので、仮対応) 
		return masterData.getParamData( 1 ).baseHp + masterData.getParamData( 1 ).riseHp * ( inLevel - 1 );
	}

	/**
	 ****************************************************
	 * 攻撃力取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int atk( int inLevel )
	{
		// Adds 2 per grade above 1: for example, baseAtk 10 at grade 3 gives 10 + 2 * 2 = 14, and
		// grade 1 adds nothing.
		return masterData.getParamData( inLevel ).baseAtk + ( gradeLevel - 1 ) * 2;
	}

	/**
	 ****************************************************
	 * 防御力取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int def( int inLevel )
	{
		// DIFはレベル１のものから取得する仕様に変更。(インゲーム経由なので、仮対応) 
		return masterData.getParamData( 1 ).baseDef + masterData.getParamData( 1 ).riseDef * ( inLevel - 1 );
    }

	/**
	 ****************************************************
	 * 移動速度取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int move( int inLevel )
	{
		return masterData.getParamData( inLevel ).baseMove;
	}

	/**
	 ****************************************************
	 * 攻撃間隔取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int aspd( int inLevel )
	{
		return masterData.getParamData( inLevel ).baseAspd;
	}

	/**
	 ****************************************************
	 * 攻撃前隙取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int atkWait( int inLevel )
	{
		return masterData.getParamData( inLevel ).baseAtkWait;
	}

	/**
	 ****************************************************
	 * 攻撃範囲取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int range( int inLevel )
	{
		return masterData.getParamData( inLevel ).baseRange;
	}

	/**
	 ****************************************************
	 * 移動タイプ取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public Param.MoveType moveType( int inLevel )
	{
		return masterData.getParamData( inLevel ).moveType;
	}

	/**
	 ****************************************************
	 * ダメージタイプ取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int[] damageTypes( int inLevel )
	{
		return masterData.getParamData( inLevel ).damageTypes;
	}

	/**
	 ****************************************************
	 * 購入コスト取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int buyCost( int inLevel )
	{
		return masterData.getParamData( inLevel ).buyCost;
	}

	/**
	 ****************************************************
	 * 売却コスト取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int sellCost( int inLevel )
	{
		return masterData.getParamData( inLevel ).sellCost;
	}

    /**
	 ****************************************************
	 * 初期スキルID取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
    public int defaultSkillId(int inLevel)
    {
        return masterData.getParamData(inLevel).defaultSkillId;
    }

    /**
     ****************************************************
     * 付与バフ群取得
     *
     * inLevel				レベル
     ****************************************************
     */
    public int[] registBuffIds(int inLevel)
    {
        return masterData.getParamData(inLevel).registBuffId;
    }

    /**
	 ****************************************************
	 * スキル表示名取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
    public string skillDispName(int inLevel)
    {
        return masterData.getParamData(inLevel).skillDispName;
    }

	/**
	 ****************************************************
	 * 攻撃データ群取得
	 *
	 * inLevel				レベル
	 ****************************************************
	 */
	public int atkStarNum( int inLevel )
	{
		// Same grade bonus as atk: atkStarNum 1 at grade 2 gives 1 + 1 * 2 = 3.
		return masterData.getParamData( inLevel ).atkStarNum + ( gradeLevel - 1 ) * 2;
	}

	/**
	 ****************************************************
	 * クラス固有データ保存処理 
	 ****************************************************
	 */
	public void Save()
	{
		// Serializes only saveData, so the grade level is the only value written under this
		// monster's slot.
		LocalSaveManager.SaveData( dataName, Parser.ToJson( saveData ), uniqueId );
	}

	/**
	 ****************************************************
	 * クラス固有データ読み込み処理
	 ****************************************************
	 */
	public bool Load()
	{
		string loadData = LocalSaveManager.LoadData( dataName , uniqueId);
		try
		{
			// If the parsed value is not a dictionary the cast gives null and the constructor
			// throws on ContainsKey, so bad or missing data ends up in the catch below.
			saveData = new  SaveMonsterData( MiniJSON.Json.Deserialize( loadData ) as Dictionary<string,object> );
		} 
		catch (System.Exception)
		{
			LHDebug.Log("-- ERROR LocalLoad MonsterData --");
			// A corrupt entry is removed so the next load does not fail the same way; saveData
			// keeps its previous value.
			DeleteData();
			return false;
    	}
		// Registration happens only after parsing succeeded, so a failed load never puts this
		// instance into DataBase.
		DataBase.SetMonsterData( uniqueId, this );
		return true; 
	}

	/**
	 ****************************************************
	 * クラス固有データ削除処理
	 ****************************************************
	 */
	public void DeleteData()
	{
		LocalSaveManager.DeleteDatas( dataName, uniqueId );	
	}
}
