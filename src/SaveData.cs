/*
 * Persists the two four-slot decks as JSON under the key d_deck in slot 0. CommonData loads stored
 * decks in its constructor when an entry exists; otherwise it keeps four -1 entries per deck.
 * SaveData is a base class whose DeleteData does nothing.
 */
using System.Collections.Generic;
using System;
using LitJson;

/**
 * 保存データスーパークラス
 */
public class SaveData
{
	public virtual void DeleteData()
	{
	}
}

/**
 * 保存データデッキクラス
 */
public class SaveDeckData
{
	public int[] deckA;
	public int[] deckB;

	public SaveDeckData()
	{
		this.deckA = new int[]{-1,-1,-1,-1};
		this.deckB = new int[]{-1,-1,-1,-1};
	}

	public SaveDeckData( Dictionary<string, object> data )
	{
		// A missing key leaves the field at its own current value, which in this constructor is
		// null, not the -1 defaults of the other constructor.
		deckA = (data.ContainsKey("deckA"))				? Helper.FormatObjectToIntArray(data["deckA"])					: deckA;
		deckB = (data.ContainsKey("deckB"))				? Helper.FormatObjectToIntArray(data["deckB"])					: deckB;
	}
}


/**
 * 共通データ(デッキデータ)クラス
 */
public class CommonData
{
	private SaveDeckData saveData;

	// クラス固有キー
	public static readonly string dataName = "d_deck";

	public int[] DeckA {
		get { return saveData.deckA; }
		set { saveData.deckA = value; }
	}
	public int[] DeckB {
		get { return saveData.deckB; }
		set { saveData.deckB = value; }
	}


	public CommonData()
	{
		saveData = new SaveDeckData();
		if (LocalSaveManager.IsExistData(dataName, 0)) 
		{
			Load();
		} 
	}

	public void Save()
	{
		LocalSaveManager.SaveData(dataName, Parser.ToJson(saveData), 0);
	}

	public void Load()
	{
		try
		{
			object data = MiniJSON.Json.Deserialize(LocalSaveManager.LoadData(dataName, 0));
			saveData = new SaveDeckData(data as Dictionary<string, object>);
		} 
		catch(System.Exception)
		{
			UnityEngine.Debug.Log("-- ERROR LocalLoad DeckData --");
			// On failure the stored entry is deleted and saveData keeps its earlier value.
			LocalSaveManager.DeleteDatas(dataName); 
		}

	}
}
