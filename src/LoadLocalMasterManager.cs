/*
 * Loads the game's master tables from text assets under the Resources folder and registers every
 * parsed row in the shared DataBase. Load calls each table loader in a fixed sequence. Every
 * loader follows the same path: build the resource path, read the asset as lines, skip blank
 * lines, split each line on commas, read the columns by position into a new master object, and add
 * it under a numeric key. A few loaders combine two or three columns into that key, and some also
 * register extra entries in other tables (Monster, UnLock) or fill Param.UnitId. A missing asset
 * logs a warning and stops only that one loader.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LoadLocalMasterManager : MonoBehaviour
{
	/// <summary>
	/// Format string with one placeholder; _getDataArrayFromFileName puts a table's DataName into
	/// it, so a name "Foo" becomes the resource path "MasterData/Foo".
	/// </summary>
	private string _fileNameFormat;
	
	public LoadLocalMasterManager()
	{
		_fileNameFormat = "MasterData/{0}";
	}
	
	/// <summary>
	/// Runs every loader in turn. Both the unit and the enemy param loaders write into the same
	/// Param table, and unit and enemy rows also feed the shared Monster table.
	/// </summary>
	virtual public void Load()
	{
		LoadUnitParamMasterData();
		LoadUnitMasterData();
		LoadEnemyParamMasterData();
		LoadEnemyMasterData();
		LoadSkillMasterData();
		LoadBuffMasterData();
		LoadStageMasterData();
		LoadStageSubMasterData();
		LoadMapMasterData();
		LoadWaveMasterData();
		LoadAnimMasterData();
		LoadItemMasterData();
		LoadElementMasterData();
		LoadHexMasterData();
		LoadCoinMasterData();
		LoadPowerUpMasterData();
	}

	/// <summary>
	/// Reads rows of id, name and nine level values, keyed by the id column.
	/// </summary>
	virtual public void LoadPowerUpMasterData()
	{
		string dataName = PowerUpMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.PowerUp;
		string[] data = _getDataArrayFromFileName( dataName );
		// A null result means the asset was not found; the warning is already logged, and the
		// completion log below is skipped.
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			// Also drops the empty entry left after a trailing newline, because the split keeps
			// it.
			if( data[i].Trim() == "" ) continue;
			// "," [0] indexes the string to get the char ','. There is no quoting, so a comma
			// inside a text field shifts every later column.
			var param = data[i].Split( "," [0] );
			// Each read advances index, so the assignment order below must match the column order
			// in the file exactly.
			int index = 0;
			
			PowerUpMaster master = new PowerUpMaster();
			master.id = UnityBuiltins.parseInt( param[index++] );
			master.name = param[index++];
			master.level_1 = UnityBuiltins.parseInt( param[index++] );
			master.level_2 = UnityBuiltins.parseInt( param[index++] );
			master.level_3 = UnityBuiltins.parseInt( param[index++] );
			master.level_4 = UnityBuiltins.parseInt( param[index++] );
			master.level_5 = UnityBuiltins.parseInt( param[index++] );
			master.level_6 = UnityBuiltins.parseInt( param[index++] );
			master.level_7 = UnityBuiltins.parseInt( param[index++] );
			master.level_8 = UnityBuiltins.parseInt( param[index++] );
			master.level_9 = UnityBuiltins.parseInt( param[index++] );
			
			DataBase.AddMasterData ( type, master.id, master );
		}
		
		// The count is the table's total size after this loader, not only the rows read here.
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}

	/// <summary>
	/// Unit stat rows go into the Param table, keyed by param id and level.
	/// </summary>
	virtual public void LoadUnitParamMasterData()
	{
		string dataName = ParamMaster.UnitDataName;
		DataBase.MasterNames type = DataBase.MasterNames.Param;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			ParamMaster master = new ParamMaster();
			master.paramId = UnityBuiltins.parseInt( param[index++] );
			master.level = UnityBuiltins.parseInt( param[index++] );
			// The key packs the two columns together, e.g. paramId 12, level 3 gives 1203. This
			// stays unique only while level is below 100.
			master.masterId = master.paramId *100 + master.level;
			master.dotId = UnityBuiltins.parseInt( param[index++] );
			master.animId = UnityBuiltins.parseInt( param[index++] );
			master.baseAtk = UnityBuiltins.parseInt( param[index++] );
			master.baseAtkWait = UnityBuiltins.parseInt( param[index++] );
			master.baseAspd = UnityBuiltins.parseInt( param[index++] );
			master.baseRange = UnityBuiltins.parseInt( param[index++] );
			master.buyCost = UnityBuiltins.parseInt( param[index++] );
			master.sellCost = UnityBuiltins.parseInt( param[index++] );
			master.defaultSkillId = UnityBuiltins.parseInt( param[index++] );
			master.skillDispName = param[index++];
			master.atkStarNum = UnityBuiltins.parseInt( param[index++] );
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		// Because enemy params go into the same Param table later, the count here covers unit
		// params alone.
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Besides the Unit table, this fills Param.UnitId with unit ids and adds a MonsterMaster built
	/// from each row.
	/// </summary>
	virtual public void LoadUnitMasterData()
	{
		string dataName = UnitMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Unit;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		
		// The array length is one less than the raw line count, and blank lines are included in
		// that count.
		Param.UnitId = new int[data.Length-1];
		int idx = 0;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			UnitMaster master = new UnitMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.masterName = param[index++];
			master.enMasterName = param[index++];
			master.paramId = UnityBuiltins.parseInt( param[index++] );
			master.unitType = UnityBuiltins.parseInt( param[index++] );
			master.maxLevel = UnityBuiltins.parseInt( param[index++] );
			master.text = param[index++];
			master.ticket_price = UnityBuiltins.parseInt( param[index++] );

			// The row at raw line index 3 is left out of Param.UnitId. idx advances only when a
			// value is written, so the array stays contiguous: with rows at indexes 0 to 5,
			// positions 0 to 4 hold rows 0, 1, 2, 4 and 5.
			if(i != 3){
				Param.UnitId[idx] = master.masterId;
				idx++;
			}
			
			master.icon = param[index++];
			master.order = UnityBuiltins.parseInt( param[index++] );

			DataBase.AddMasterData( type, master.masterId, master );

			// Each unit is also registered in the Monster table under the MonsterMaster's own
			// masterId; enemy rows do the same, so that table mixes both kinds.
			MonsterMaster monster_master = new MonsterMaster( master );
			DataBase.AddMasterData( DataBase.MasterNames.Monster, monster_master.masterId, monster_master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Enemy stat rows share the Param table with unit stats and read more columns than the unit
	/// loader does.
	/// </summary>
	virtual public void LoadEnemyParamMasterData()
	{
		string dataName = ParamMaster.EnemyDataName;
		DataBase.MasterNames type = DataBase.MasterNames.Param;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;

		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			ParamMaster master = new ParamMaster();
			master.paramId = UnityBuiltins.parseInt( param[index++] );
			master.level = UnityBuiltins.parseInt( param[index++] );
			// Adding Param.ENEMY_CORRECTION moves enemy keys away from the paramId*100+level keys
			// that unit rows use in the same table.
			master.masterId = Param.ENEMY_CORRECTION + master.paramId *100 + master.level;
			master.dotId = UnityBuiltins.parseInt( param[index++] );
			master.animId = UnityBuiltins.parseInt( param[index++] );
			master.baseHp = UnityBuiltins.parseInt( param[index++] );
			master.riseHp = UnityBuiltins.parseInt( param[index++] );
			master.baseDef = UnityBuiltins.parseInt( param[index++] );
			master.riseDef = UnityBuiltins.parseInt( param[index++] );
			master.baseMove = UnityBuiltins.parseInt( param[index++] );
			// This field holds a semicolon-separated list inside one comma column, e.g. "1;3",
			// which Helper turns into an int array.
			master.damageTypes = Helper.FormatArrayIntFromString( param[index++].Split( ";" [0] ) );
			// Plain integer columns are cast straight to the enum, so the file's numbers must
			// follow the enum's values.
			master.moveType = (Param.MoveType)( UnityBuiltins.parseInt( param[index++] ) );
			master.element = (Param.Element)( UnityBuiltins.parseInt( param[index++] ) );


			master.registBuffId = Helper.FormatArrayIntFromString(param[index++].Split(";"[0]));

			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		// This count includes the unit param rows loaded earlier into the same table.
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Enemy rows go into the Enemy table and, like units, into the Monster table through
	/// MonsterMaster.
	/// </summary>
	virtual public void LoadEnemyMasterData()
	{
		string dataName = EnemyMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Enemy;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			EnemyMaster master = new EnemyMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.masterName = param[index++];
			master.enMasterName = param[index++];
			master.paramId = UnityBuiltins.parseInt( param[index++] );
			master.text = param[index++];

			DataBase.AddMasterData ( type, master.masterId, master );

			MonsterMaster monster_master = new MonsterMaster( master );
			DataBase.AddMasterData( DataBase.MasterNames.Monster, monster_master.masterId, monster_master );
		}
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Skill rows, keyed by the first column, mix text, semicolon lists, enum codes and float
	/// factors.
	/// </summary>
	virtual public void LoadSkillMasterData()
	{
		string dataName = SkillMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Skill;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			SkillMaster master = new SkillMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.name = param[index++];
			master.enName = param[index++];
			master.type = UnityBuiltins.parseInt( param[index++] );
			// Effect names stay raw strings split on ';'; nothing is converted.
			master.execEffectName = param[index++].Split( ";" [0] );
			master.hitEffectName = param[index++].Split( ";" [0] );
			master.target = (SkillMaster.SkillTarget)( UnityBuiltins.parseInt( param[index++] ) );
			master.damageTypes = Helper.FormatArrayIntFromString( param[index++].Split( ";" [0] ) );
			master.element = (Param.Element)( UnityBuiltins.parseInt( param[index++] ) );
			master.status = (Param.StatusId)( UnityBuiltins.parseInt( param[index++] ) );
			master.calc = (Param.Calc)( UnityBuiltins.parseInt( param[index++] ) );
			// The effect and per-level effect are parsed as floats, so these columns may hold
			// fractions.
			master.effect = UnityBuiltins.parseFloat( param[index++] );
			master.levelEffect = UnityBuiltins.parseFloat( param[index++] );
			master.range = UnityBuiltins.parseInt( param[index++] );

			// These buff columns link a skill to a buff id and its frame counts.
			master.buffId = UnityBuiltins.parseInt( param[index++] );
			master.buffFrame = UnityBuiltins.parseInt( param[index++] );
			master.levelBuffFrame = UnityBuiltins.parseInt( param[index++] );
			master.text = param[index++];
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Buff rows, keyed by the first column; the colour column is given as semicolon-separated
	/// parts.
	/// </summary>
	virtual public void LoadBuffMasterData()
	{
		string dataName = BuffMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Buff;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			BuffMaster master = new BuffMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.name = param[index++];
			master.enName = param[index++];
			master.priority = UnityBuiltins.parseInt( param[index++] );
			master.category = UnityBuiltins.parseInt( param[index++] );
			master.effectName = param[index++];
			// The colour comes from the semicolon parts of one column, passed to Helper as a
			// string array.
			master.effectColor = Helper.FormatColorFromArrayString( param[index++].Split( ";" [0] ) );
			master.type = (Param.BuffType)( UnityBuiltins.parseInt( param[index++] ) );
			master.status = (Param.StatusId)( UnityBuiltins.parseInt( param[index++] ) );
			master.effect = UnityBuiltins.parseFloat( param[index++] );
			master.calc = (Param.Calc)( UnityBuiltins.parseInt( param[index++] ) );
			master.parFrame = UnityBuiltins.parseInt( param[index++] );
			// isRepeat stays an int here, unlike the 0/1 columns other loaders turn into bools.
			master.isRepeat = UnityBuiltins.parseInt( param[index++] );
			master.text = param[index++];
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Stage rows are keyed by stageMainId, the first column.
	/// </summary>
	virtual public void LoadStageMasterData()
	{
		string dataName = StageMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Stage;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			StageMaster master = new StageMaster();
			master.stageMainId = UnityBuiltins.parseInt( param[index++] );
			master.stageName = param[index++];
			master.enStageName = param[index++];
			master.stageNum = UnityBuiltins.parseInt( param[index++] );
			master.rank = UnityBuiltins.parseInt( param[index++] );
			master.star = UnityBuiltins.parseInt( param[index++] );
			// Only the exact value 1 makes a stage enabled; 0, 2 or any other number gives false.
			master.enabled = UnityBuiltins.parseInt( param[index++] ) == 1;
			
			DataBase.AddMasterData ( type, master.stageMainId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Stage sub rows are keyed by main and sub id; a row that names an unlock unit also adds an
	/// UnLock entry.
	/// </summary>
	virtual public void LoadStageSubMasterData()
	{
		string dataName = StageSubMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.StageSub;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			StageSubMaster master = new StageSubMaster();
			master.stageMainId = UnityBuiltins.parseInt( param[index++] );
			master.stageSubId = UnityBuiltins.parseInt( param[index++] );
			// Example: main 2, sub 5 gives 205. Sub ids must stay below 100, or keys of different
			// main stages overlap.
			master.masterId = master.stageMainId *100 + master.stageSubId;
			master.mapId = UnityBuiltins.parseInt( param[index++] );
			master.waveNum = UnityBuiltins.parseInt( param[index++] );
			master.limitNum = UnityBuiltins.parseInt( param[index++] );
			master.initCost = UnityBuiltins.parseInt( param[index++] );
			master.dropItemIdA = UnityBuiltins.parseInt( param[index++] );
			master.dropItemIdB = UnityBuiltins.parseInt( param[index++] );
			master.dropItemIdC = UnityBuiltins.parseInt( param[index++] );
			master.unlockUnitId = UnityBuiltins.parseInt( param[index++] );
			// Kept as the raw string, not parsed.
			master.unlockStageId = param[index++];
			master.lifeBonus = UnityBuiltins.parseInt( param[index++] );
			master.timeBonus = UnityBuiltins.parseInt( param[index++] );
			master.limitTime = UnityBuiltins.parseInt( param[index++] );
			// Starting unit ids and their positions come as two parallel semicolon lists.
			master.initUnitIds = Helper.FormatArrayIntFromString( param[index++].Split( ";" [0] ) );
			master.initUnitPos = Helper.FormatArrayIntFromString( param[index++].Split( ";" [0] ) );
			master.perfect_ticket = UnityBuiltins.parseInt( param[index++] );
			master.bgm = param[index++];
			master.tutorial = param[index++];
			master.item_tutorial = UnityBuiltins.parseInt( param[index++] );

			master.realStageCount = i;
			
			DataBase.AddMasterData ( type, master.masterId, master );

			// A negative unlockUnitId means the stage unlocks nothing, so no UnLock entry is made.
			if(master.unlockUnitId >= 0){
				UnLockMaster unlock_master = new UnLockMaster();
				unlock_master.stageMainId = master.stageMainId;
				unlock_master.stageSubId = master.stageSubId;
				unlock_master.unlockUnitId = master.unlockUnitId;

				// The UnLock entry is keyed by the unit id, not the stage, so a lookup by unit
				// finds the stage that unlocks it.
				DataBase.AddMasterData( DataBase.MasterNames.UnLock, master.unlockUnitId, unlock_master );
			}
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Map rows keyed by the first column; size, count and position columns are "x;y" pairs made
	/// into Vector2.
	/// </summary>
	virtual public void LoadMapMasterData()
	{
		string dataName = MapMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Map;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			MapMaster master = new MapMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.bgImgName = param[index++];
			master.blockSize = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.blockNum = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			// Camera sizes are floats; max, min and initial come in that column order.
			master.maxCameraSize = UnityBuiltins.parseFloat( param[index++] );
			master.minCameraSize = UnityBuiltins.parseFloat( param[index++] );
			master.initCameraSize = UnityBuiltins.parseFloat( param[index++] );
			master.cameraStartPos = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.limitPos = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.blockImgName = param[index++];
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}

	/// <summary>
	/// Wave rows are keyed by stage main, sub and wave ids together.
	/// </summary>
	virtual public void LoadWaveMasterData()
	{
		string dataName = WaveMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Wave;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			WaveMaster master = new WaveMaster();
			master.stageMainId = UnityBuiltins.parseInt( param[index++] );
			master.stageSubId = UnityBuiltins.parseInt( param[index++] );
			master.waveId = UnityBuiltins.parseInt( param[index++] );
			// Example: main 2, sub 5, wave 3 gives 20503. Unique only while sub and wave ids stay
			// below 100.
			master.masterId = master.stageMainId *10000 + master.stageSubId *100 + master.waveId;
			master.startId = UnityBuiltins.parseInt( param[index++] );
			master.waveFrame = UnityBuiltins.parseInt( param[index++] );
			master.appearFrame = UnityBuiltins.parseInt( param[index++] );
			master.appearNum = UnityBuiltins.parseInt( param[index++] );
			master.monsterId = UnityBuiltins.parseInt( param[index++] );
			master.level = UnityBuiltins.parseInt( param[index++] );
			master.getCost = UnityBuiltins.parseInt( param[index++] );
			master.getPoint = UnityBuiltins.parseInt( param[index++] );
			master.dropItemRateA = UnityBuiltins.parseInt( param[index++] );
			master.dropItemRateB = UnityBuiltins.parseInt( param[index++] );
			master.dropItemRateC = UnityBuiltins.parseInt( param[index++] );
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Animation rows keyed by the first column; most layout columns are "x;y" pairs.
	/// </summary>
	virtual public void LoadAnimMasterData()
	{
		string dataName = AnimMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Anim;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			AnimMaster master = new AnimMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.animName = param[index++];
			master.charaSize = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.spritePos = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.diffPos = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.collisionPos = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.targetPos = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.barPos = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.floorId = UnityBuiltins.parseInt( param[index++] );
			master.objScale = UnityBuiltins.parseFloat( param[index++] );
			// Only the exact value 1 sets moveFlag; any other number clears it.
			master.moveFlag = UnityBuiltins.parseInt( param[index++] ) == 1 ? true : false;
			master.moveDistance = Helper.FormatVector2FromArrayString( param[index++].Split( ";" [0] ) );
			master.moveFrame = UnityBuiltins.parseInt( param[index++] );
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
		
	/// <summary>
	/// Item rows keyed by the first column; effect_value is read as a float.
	/// </summary>
	virtual public void LoadItemMasterData()
	{
		string dataName = ItemMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Item;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;

		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			ItemMaster master = new ItemMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.itemName = param[index++];
			master.is_monetize = UnityBuiltins.parseInt( param[index++] );
			master.price = UnityBuiltins.parseInt( param[index++] );
			master.effect_value = UnityBuiltins.parseFloat( param[index++] );
			master.text = param[index++];
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}

	/// <summary>
	/// Coin rows are keyed by item id and carrier together.
	/// </summary>
	virtual public void LoadCoinMasterData()
	{
		string dataName = CoinMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Coin;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			CoinMaster master = new CoinMaster();
			master.item_id = UnityBuiltins.parseInt( param[index++] );
			master.carrier = UnityBuiltins.parseInt( param[index++] );
			// Example: item 7, carrier 2 gives 207. item_id must stay below 100, or ids collide
			// across carriers.
			master.masterId = master.item_id + master.carrier * 100;
			master.item_name = param[index++];
			master.item_en_name = param[index++];
			master.is_monetize = UnityBuiltins.parseInt( param[index++] );
			master.price = UnityBuiltins.parseInt( param[index++] );
			// This table parses effect_value as an int, while the item table parses it as a float.
			master.effect_value = UnityBuiltins.parseInt( param[index++] );
			master.product_id = param[index++];
			master.text_01 = param[index++];
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	
	/// <summary>
	/// Element rows keyed by the first column, with one integer for each attack kind.
	/// </summary>
	virtual public void LoadElementMasterData()
	{
		string dataName = ElementMaster.DataName;
		DataBase.MasterNames type = DataBase.MasterNames.Element;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			ElementMaster master = new ElementMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			master.normalAtkElement = UnityBuiltins.parseInt( param[index++] );
			master.flyAtkElement = UnityBuiltins.parseInt( param[index++] );
			master.magicAtkElement = UnityBuiltins.parseInt( param[index++] );
			
			DataBase.AddMasterData ( type, master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + "[" + DataBase.GetMasterNum(type) + "] ++");
	}
	
	/// <summary>
	/// Hex rows use DataBase.AddHexData instead of a MasterNames table, so the final log has no
	/// count.
	/// </summary>
	virtual public void LoadHexMasterData()
	{
		string dataName = HexMaster.DataName;
		string[] data = _getDataArrayFromFileName( dataName );
		if( data == null ) return;
		for( var i=0; i<data.Length; i++ )
		{
			if( data[i].Trim() == "" ) continue;
			var param = data[i].Split( "," [0] );
			int index = 0;
			
			HexMaster master = new HexMaster();
			master.masterId = UnityBuiltins.parseInt( param[index++] );
			// C# evaluates arguments left to right, so the first of the two integer columns
			// becomes x and the second y.
			master.mapPos = new Vector2( (float)UnityBuiltins.parseInt( param[index++] ), (float)UnityBuiltins.parseInt( param[index++] ) );
			master.type = UnityBuiltins.parseInt( param[index++] );
			
			DataBase.AddHexData( master.masterId, master );
		}
		
		LHDebug.Log("++ Complete Load:" + dataName + " ++");
	}
	
	/// <summary>
	/// Returns the asset's lines, or null when the asset is missing, after logging a warning with
	/// the resource path.
	/// </summary>
	private string[] _getDataArrayFromFileName( string dataName )
	{
		string resourcePath = String.Format( _fileNameFormat, dataName );
		// Resources.Load takes a path relative to a Resources folder, without the file extension,
		// and returns null when nothing matches.
		TextAsset textAsset = (TextAsset)Resources.Load( resourcePath, typeof(TextAsset) );
		
		if( textAsset == null )
		{
			LHDebug.LogWarning( resourcePath + "不存在" );
			return null;
		}
		
		// Splits on '\n' only; callers skip the blank entries this leaves.
		return textAsset.text.Split('\n');
	}
}
