/*
 * Describes a main stage and lets a caller select one of its sub stages and one wave, caching the
 * matching master records. Setting selectSubId looks up the sub-stage record, and most other
 * properties forward to it. Setting waveId then looks up the wave record. selectSubId must
 * therefore be set before the sub-stage properties, waveId or the wave lists are read.
 */
using System;

[Serializable]
public class StageMaster : MasterData
{
	public static string DataName { get { return "m_stage_main"; } }

	public int stageMainId { get; set; }
	public string stageName { get; set; }
	public string enStageName { get; set; }
	public int stageNum { get; set; }
	public int rank { get; set; }
	public int star { get; set; }
	public bool enabled { get; set; }

	private int _selectSubId { get; set; }
	public int selectSubId
	{
		get { return _selectSubId; }
		set {
			// Values above stageNum are ignored and keep the previous selection; with stageNum 5,
			// setting 6 does nothing, while 0 or negatives pass this check.
			if (stageNum < value)
			{
				return;
			}
			_selectSubId = value;
			// The sub-stage key is stageMainId * 100 + subId, so main 3, sub 2 gives 302.
			_subMaster = (StageSubMaster)DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE_SUB, stageMainId * 100 + value);
		}
	}
	private StageSubMaster _subMaster { get; set; }
	public StageSubMaster subMaster
	{
		get { return _subMaster; }
	}

	// Sub
	public int mapId { get { return _subMaster.mapId; } }
	public int waveNum { get { return _subMaster.waveNum; } }
	public int limitNum { get { return _subMaster.limitNum; } }
	public int initCost { get { return _subMaster.initCost; } }
	public int dropItemIdA { get { return _subMaster.dropItemIdA; } }
	public int dropItemIdB { get { return _subMaster.dropItemIdB; } }
	public int dropItemIdC { get { return _subMaster.dropItemIdC; } }
	public int unlockUnitId { get { return _subMaster.unlockUnitId; } }
	public string unlockStageId { get { return _subMaster.unlockStageId; } }
	public int lifeBonus { get { return _subMaster.lifeBonus; } }
	public int timeBonus { get { return _subMaster.timeBonus; } }
	public int limitTime { get { return _subMaster.limitTime; } }
	public int[] initUnitIds { get { return _subMaster.initUnitIds; } }
	public int[] initUnitPos { get { return _subMaster.initUnitPos; } }
	public int perfect_ticket { get { return _subMaster.perfect_ticket; } }
	public string bgm { get { return _subMaster.bgm; } }
	public string tutorial { get { return _subMaster.tutorial; } }
	public int item_tutorial { get { return _subMaster.item_tutorial; } }
	public int realStageCount { get { return _subMaster.realStageCount; } }

	// Wave

	private int _waveId { get; set; }
	public int waveId
	{
		get { return _waveId; }
		set {
			// Wave ids are zero-based and must be below waveNum: with 4 waves, 0 to 3 are accepted
			// and 4 is ignored.
			if (_subMaster.waveNum <= value)
			{
				return;
			}
			_waveId = value;
			// The wave key packs three ids: main 3, sub 2, wave 1 gives 30000 + 200 + 1 = 30201.
			_waveMaster = (WaveMaster)DataBase.GetMasterData(DataBase.MasterNames.MASTER_WAVE, stageMainId * 10000 + _selectSubId * 100 + waveId);
		}
	}
	private WaveMaster _waveMaster { get; set; }
	public WaveMaster waveData
	{
		get { return _waveMaster; }
	}



	public MapMaster mapMaster
	{
		get { 
			return (MapMaster)DataBase.GetMasterData(DataBase.MasterNames.MASTER_MAP, mapId);
		}
	}

	public WaveMaster[] waveDatas
	{
		get {
			// Returns null as soon as any wave record is missing; each record found also registers
			// its enemy through SetWaveMonster, so reading this property changes DataBase.
			WaveMaster[] waveMasterDatas = new WaveMaster[waveNum];
			for (int i = 0; i < waveNum; i++)
			{
				waveMasterDatas[i] = DataBase.GetMasterData(DataBase.MasterNames.MASTER_WAVE, stageMainId * 10000 + _selectSubId * 100 + i) as WaveMaster;
				if (waveMasterDatas[i] == null)
				{
					return null;
				}
				waveMasterDatas[i].SetWaveMonster();
			}
			return waveMasterDatas;
		}
	}

	public int[] getWaveEnemyIds
	{
		get
		{
			// Same wave keys as waveDatas, but it collects only monster ids and registers nothing.
			int[] waveEnemyIds = new int[waveNum];
			for (int i = 0; i < waveNum; ++i)
			{
				WaveMaster wm = DataBase.GetMasterData(DataBase.MasterNames.MASTER_WAVE, stageMainId * 10000 + _selectSubId * 100 + i) as WaveMaster;
				if (wm == null)
				{
					return null;
				}
				waveEnemyIds[i] = wm.monsterId;
			}
			return waveEnemyIds;
		}
	}

	public string[] bgImgNames
	{
		get
		{
			string[] names = new string[stageNum];
			for(int i = 0; i < stageNum; ++i) 
			{
				// Sub-stage ids here run from 1 to stageNum, so keys go from stageMainId * 100 + 1
				// upward, independent of selectSubId.
				StageSubMaster ssm = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE_SUB, stageMainId * 100 + i + 1) as StageSubMaster;
				MapMaster mm = DataBase.GetMasterData(DataBase.MasterNames.MASTER_MAP, ssm.mapId) as MapMaster;
				names[i] = mm.bgImgName;
			}
			return names;
		}
	}



}
