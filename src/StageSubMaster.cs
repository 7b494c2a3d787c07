/*
 * Serializable master record for one sub stage, named m_stage_sub by DataName; StageMaster finds
 * it by stageMainId * 100 + subId and forwards these fields.
 */
using System;

[Serializable]
public class StageSubMaster : MasterData
{
	public static string DataName { get { return "m_stage_sub"; } }
	public int stageMainId { get; set; }
	public int stageSubId { get; set; }
	public int masterId { get; set; }
	public int mapId { get; set; }
	/// <summary>
	/// Bounds StageMaster's waveId setter and sizes its wave arrays.
	/// </summary>
	public int waveNum { get; set; }
	public int limitNum { get; set; }

	public int initCost { get; set; }
	public int dropItemIdA { get; set; }
	public int dropItemIdB { get; set; }
	public int dropItemIdC { get; set; }
	public int unlockUnitId { get; set; }
	public string unlockStageId { get; set; }
	public int lifeBonus { get; set; }
	public int timeBonus { get; set; }
	public int limitTime { get; set; }
	public int[] initUnitIds { get; set; }
	public int[] initUnitPos { get; set; }
	public int perfect_ticket { get; set; }
	public string bgm { get; set; }
	public string tutorial { get; set; }
	public int item_tutorial { get; set; }
	public int realStageCount { get; set; }
}
