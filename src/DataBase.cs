/*
 * Keeps static in-memory tables of master rows and save rows, each found by an enum slot and then
 * an integer index, plus two flat MonsterData stores for monsters and enemies. ResetDataBase must
 * run before any master call, and ResetSaveDatas before any save, monster or enemy call, because
 * the fields start null and the methods index them directly. Misses return null, false or 0, and
 * some of them log. Master and save adds ignore unknown slots but throw on a duplicate index,
 * while monster and enemy adds log a warning and keep the first entry. AddHexData files a map cell
 * into the MapMaster already stored under its map index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataBase
{
	//--------------
	//--- Enum   ---
	//--------------
	public enum MasterNames
	{
		MASTER_UNIT,
		MASTER_PARAM,
		MASTER_ENEMY,
		MASTER_MONSTER,
		MASTER_SKILL,
		MASTER_BUFF,
		MASTER_STAGE,
		MASTER_STAGE_SUB,
		MASTER_MAP,
		MASTER_WAVE,
		MASTER_ANIM,
		MASTER_ITEM,
		MASTER_COIN,
		MASTER_ELEMENT,
		MASTER_UNLOCK,
		MASTER_POWERUP,
		
		/// <summary>
		/// MASTER_NUM is the count of real slots, and the aliases after it reuse earlier values.
		/// The reset loop therefore builds exactly one table per slot. A new slot must be declared
		/// before MASTER_NUM or it gets no table.
		/// </summary>
		MASTER_NUM,
		Unit = MASTER_UNIT,
		UNIT = MASTER_UNIT,
		Param = MASTER_PARAM,
		Enemy = MASTER_ENEMY,
		Monster = MASTER_MONSTER,
		MONSTER = MASTER_MONSTER,
		Skill = MASTER_SKILL,
		Buff = MASTER_BUFF,
		Stage = MASTER_STAGE,
		STAGE = MASTER_STAGE,
		StageMain = MASTER_STAGE,
		STAGE_MAIN = MASTER_STAGE,
		StageSub = MASTER_STAGE_SUB,
		STAGE_SUB = MASTER_STAGE_SUB,
		SUBSTAGE = MASTER_STAGE_SUB,
		Map = MASTER_MAP,
		Wave = MASTER_WAVE,
		Anim = MASTER_ANIM,
		Item = MASTER_ITEM,
		ITEM = MASTER_ITEM,
		Coin = MASTER_COIN,
		Element = MASTER_ELEMENT,
		UnLock = MASTER_UNLOCK,
		UNLOCK = MASTER_UNLOCK,
		MONSTER_UNLOCK = MASTER_UNLOCK,
		PowerUp = MASTER_POWERUP,
	}
	
	public enum SaveNames
	{
		SAVE_STAGE,
		
		/// <summary>
		/// Plays the same counting role for the save tables as MASTER_NUM does for the master
		/// tables.
		/// </summary>
		SAVE_NUM,
		STAGE = SAVE_STAGE,
		Stage = SAVE_STAGE,
	}
	
	//--------------
	//--- Data   ---
	//--------------
	private static Dictionary<int, Dictionary<int, MasterData>> _masterDatas { get; set; }
	private static Dictionary<int, Dictionary<int, SaveData>> _saveDatas { get; set; }
	/// <summary>
	/// Both MonsterData stores stay null until ResetSaveDatas runs, so calls to GetMonsterData or
	/// AddEmemyData made earlier throw.
	/// </summary>
	private static Dictionary<int, MonsterData> _monsterDatas { get; set; }
	private static Dictionary<int, MonsterData> _enemyDatas { get; set; }
	
	//--------------
	//--- Method ---
	//--------------
	public static void ResetDataBase()
	{
		// Replacing the outer dictionary discards every loaded row, including any hex cells
		// already attached to MapMaster rows.
		_masterDatas = new Dictionary<int, Dictionary<int, MasterData>>();
		
		// Every MasterNames slot gets an empty table. This must run before any Get or Add call,
		// since those index _masterDatas directly.
		for( int i=0; i<(int)MasterNames.MASTER_NUM; i++ )
		{
			_masterDatas[i] = new Dictionary<int, MasterData>();
		}
	}
	
	public static void ResetSaveDatas()
	{
		_saveDatas = new Dictionary<int, Dictionary<int, SaveData>>();
		
		for( int i=0; i<(int)SaveNames.SAVE_NUM; i++ )
		{
			_saveDatas[i] = new Dictionary<int, SaveData>();
		}
		
		// Monster and enemy stores are reset together with the save tables.
		_monsterDatas = new Dictionary<int, MonsterData>();
		_enemyDatas = new Dictionary<int, MonsterData>();
	}

	public static Dictionary<int, MasterData> GetMasterData( MasterNames inName )
	{
		// After a reset, this misses only for a value cast outside 0..MASTER_NUM-1. If
		// ResetDataBase never ran, ContainsKey on the null field throws instead.
		if( !_masterDatas.ContainsKey((int)inName) )
		{
			Debug.Log( String.Format("!! ERROR : GetMasterData( {0} )", inName) );
			return null;
		}
		
		return _masterDatas[(int)inName];
	}


	/// <summary>
	/// Returns 0 both for an empty table and for an unknown slot, so callers cannot tell the two
	/// apart.
	/// </summary>
	public static int GetMasterNum( MasterNames inName )
	{
		if( !_masterDatas.ContainsKey((int)inName) )
		{
			Debug.Log( String.Format("!! ERROR : GetMasterData( {0} )", inName) );
			return 0;
		}
		
		return _masterDatas[(int)inName].Count;
	}
	
	public static MasterData GetMasterData( MasterNames inName, int index )
	{
		if( GetMasterData(inName) == null )
		{
			return null;
		}
		
		// A missing index returns null without logging. Save lookups, by contrast, log this case.
		if( !_masterDatas[(int)inName].ContainsKey(index) )
		{
			return null;
		}
		
		return _masterDatas[(int)inName][index];
	}

	
	/// <summary>
	/// MonsterMaster constructors call this with consecutive param ids, and the first false ends
	/// their level loading.
	/// </summary>
	public static bool IsExistMasterData( MasterNames inName, int index )
	{
		if( GetMasterData( inName ) == null )
		{
			return false;
		}
			
		if( !_masterDatas[(int)inName].ContainsKey(index) )
		{
			return false;
		}
		
		return true;
	}
	
	public static void AddMasterData( MasterNames inName, int index, MasterData data )
	{
		// An unknown slot is logged by the one-argument lookup, and the row is then dropped
		// silently.
		if( GetMasterData(inName) == null )
		{
			return;
		}

		// Dictionary.Add throws on a duplicate index; this method does not catch it.
		_masterDatas[(int)inName].Add( index, data );
	}
	
	
	public static Dictionary<int, SaveData> GetSaveData( SaveNames inName )
	{
		if( !_saveDatas.ContainsKey((int)inName) )
		{
			Debug.Log( String.Format("!! ERROR : GetSaveData( {0} )", inName) );
			return null;
		}
		
		return _saveDatas[(int)inName];
	}
	
	
	public static int GetSaveNum( SaveNames inName )
	{
		if( !_saveDatas.ContainsKey((int)inName) )
		{
			Debug.Log( String.Format("!! ERROR : GetSaveData( {0} )", inName) );
			return 0;
		}
		
		return _saveDatas[(int)inName].Count;
	}

	
	public static SaveData GetSaveData( SaveNames inName, int index )
	{
		if( GetSaveData(inName) == null )
		{
			return null;
		}
		
		if( !_saveDatas[(int)inName].ContainsKey(index) )
		{
			// This is the only by-index lookup in the class that logs a miss.
			Debug.Log( String.Format("!! ERROR : SaveData is not found : {0} / {1}", inName, index) );
			return null;
		}
		
		return _saveDatas[(int)inName][index];
	}
	
	
	public static bool IsExistSaveData( SaveNames inName, int index )
	{
		if( GetSaveData( inName ) == null )
		{
			return false;
		}
		
		if( !_saveDatas[(int)inName].ContainsKey(index) )
		{
			return false;
		}
		
		return true;
	}
	
	
	public static void AddSaveData( SaveNames inName, int index, SaveData data )
	{
		if( GetSaveData(inName) == null )
		{
			return;
		}
		
		// As with master rows, a repeated index throws ArgumentException to the caller.
		_saveDatas[(int)inName].Add( index, data );
	}

	
	public static void AddHexData(int index, HexMaster data)
	{
		// The MAP row for this index must already be added, or the cell is dropped with a warning.
		if (!_masterDatas[(int)DataBase.MasterNames.MASTER_MAP].ContainsKey(index))
		{
			Debug.LogWarning(String.Format("-- MapData is not existed:{0}--", index));
			return;
		}

		try
		{
			// The MAP table entries must be MapMaster, or the cast throws InvalidCastException.
			MapMaster mapData = (MapMaster)_masterDatas[(int)DataBase.MasterNames.MASTER_MAP][index];
			mapData.setHexData(data);
		}
		catch (ArgumentException)
		{
			// This catches duplicates from MapMaster.setHexData. When the clash is a second START
			// or GOAL with the same floorId, the cell is already in the position table, and only
			// its start or goal entry is missing.
			Debug.LogWarning(String.Format("-- HexData is existed:({0},{1})--", data.mapPos.x, data.mapPos.y));
		}
	}
	
	//----------------------
	//--- MonsterMaster  ---
	//----------------------
	public static MonsterData GetMonsterData(int index)
	{
		// Unlike GetEnemyData, a miss here returns null without a warning.
		if (!_monsterDatas.ContainsKey(index))
			return null;

		return _monsterDatas[index];
	}
	
	public static void AddMonsterData(int index, MonsterData data)
	{
		try
		{
			// On a duplicate index, the existing entry is kept and the new data is discarded.
			_monsterDatas.Add(index, data);
		}
		catch (ArgumentException)
		{
			Debug.LogWarning(String.Format("-- MonsterData is existed:{0}--", index));
		}
	}
	
	public static void SetMonsterData(int index, MonsterData data)
	{
		// Replace semantics: removing first means the Add inside AddMonsterData cannot hit a
		// duplicate.
		if (_monsterDatas.ContainsKey(index))
			_monsterDatas.Remove(index);
		
		AddMonsterData(index, data);
	}
	
	public static int GetMonsterNum()
	{
		return _monsterDatas.Count;
	}
	
	//-----------------------
	//--- EnemyMaster     ---
	//-----------------------
	public static int GetEnemyNum()
	{
		return _enemyDatas.Count;
	}

	public static MonsterData GetEnemyData(int index)
	{
		if (!_enemyDatas.ContainsKey(index))
		{
			Debug.LogWarning(String.Format("-- EnemyData is not existed:{0} --", index));
			return null;
		}

		return _enemyDatas[index];
	}
	public static void AddEmemyData(int index, MonsterData data)
	{
		try
		{
			// On a duplicate index, the first enemy is kept, the same as for monsters.
			_enemyDatas.Add(index, data);
		}
		catch (ArgumentException)
		{
			Debug.LogWarning(String.Format("-- EnemyData is existed:{0}--", index));
		}
	}

	public static void ResetEmemyData()
	{
		// Clears only the enemy store in place. Monsters remain until ResetSaveDatas replaces both
		// stores.
		_enemyDatas.Clear();
	}
}
