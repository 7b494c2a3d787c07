/*
 * Persists one main stage's progress: the open sub stage, best score and rank per sub stage, and
 * two flags. StageData exposes the SaveStageData fields through properties and keys its storage by
 * stageMainId under d_stage. Load parses the stored JSON and registers the instance with DataBase
 * as a stage save on success. On any error it deletes the stored entry and returns false.
 */
using System.Collections.Generic;
using System;
using LitJson;

/**
 * 保存データステージクラス
 */
public class SaveStageData
{
	public int openSubId; 		// 解放ステージ番号
	public int[] maxScore; 		// 最高得点
	public int[] getRank; 		// 取得したランク(CellImgIndex)
	public bool isEnabled; 		// ステージが実装されているかどうか
	public bool isPlayed; 		// 一度でもプレイしたかどうか

	/// <summary>
	/// The arrays hold one zero-filled entry per sub stage, sized by stageNum; openSubId starts at
	/// 1.
	/// </summary>
	public SaveStageData(int stageNum) 
	{
		this.openSubId = 1;

		this.maxScore = new int[stageNum]; 		
		this.getRank = new int[stageNum]; 		
		this.isEnabled = false; 		
		this.isPlayed = false; 		
	}

	public SaveStageData( Dictionary<string, object> data)
	{
		// A key that is absent leaves its field at the type default (0, null or false), not at the
		// values the other constructor sets; a null dictionary throws, which Load catches.
		openSubId = (data.ContainsKey("openSubId"))		? int.Parse(data["openSubId"].ToString())						: openSubId;
		maxScore = (data.ContainsKey("maxScore"))		? Helper.FormatObjectToIntArray(data["maxScore"])				: maxScore;
		getRank = (data.ContainsKey("getRank"))			? Helper.FormatObjectToIntArray(data["getRank"])				: getRank;
		isEnabled = (data.ContainsKey("isEnabled"))		? bool.Parse(data["isEnabled"].ToString())						: isEnabled;
		isPlayed = (data.ContainsKey("isPlayed"))		? bool.Parse(data["isPlayed"].ToString())						: isPlayed; 
	}
}


public class StageData : SaveData
{
	public SaveStageData saveData;

	// クラス固有キー
	public static readonly string dataName = "d_stage";

	public int stageMainId  {get; set;}	
	public int openSubId
	{
		get { return saveData.openSubId; }
		set { saveData.openSubId = value; }		
	}
	public int[] maxScore
	{
		get { return saveData.maxScore; }
		set { saveData.maxScore = value; }		
	}
	public int[] getRank
	{
		get { return saveData.getRank; }
		set { saveData.getRank = value; }		
	}
	public bool isEnabled
	{
		get { return saveData.isEnabled; }
		set { saveData.isEnabled = value; }		
	}
	public bool isPlayed
	{
		get { return saveData.isPlayed; }
		set { saveData.isPlayed = value; }		
	}

	/// <summary>
	/// saveData starts as fresh defaults and is replaced only by a successful Load.
	/// </summary>
	public StageData(int stageMainId, int stageNum)
	{
		this.stageMainId = stageMainId;
		saveData = new SaveStageData(stageNum); 
	}

	/**
	 ****************************************************
	 * クラス固有データ保存処理 
	 ****************************************************
	 */
	public void Save()
	{
		LocalSaveManager.SaveData( dataName, Parser.ToJson( saveData ), stageMainId );
	}

	/**
	 ****************************************************
	 * クラス固有データ読み込み処理
	 ****************************************************
	 */
	public bool Load()
	{
		string loadData = LocalSaveManager.LoadData( dataName, stageMainId );
		try
		{
			saveData = new SaveStageData( MiniJSON.Json.Deserialize(loadData) as Dictionary<string ,object>);
		} 
		catch (System.Exception)
		{
			LHDebug.Log("-- ERROR LocalLoad StageData --");
			DeleteData();
			return false;
    	}
		// Reached only after parsing succeeded, so a failed load leaves DataBase unchanged.
		DataBase.AddSaveData(DataBase.SaveNames.SAVE_STAGE, stageMainId, this);
		return true; 
	}

	/**
	 ****************************************************
	 * クラス固有データ削除処理
	 ****************************************************
	 */
	public override void DeleteData()
	{
		// Deletes only this stage's slot, chosen by stageMainId.
		LocalSaveManager.DeleteDatas( dataName, stageMainId );	
	}
}
