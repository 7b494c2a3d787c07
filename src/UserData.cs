/*
 * Keeps the player's saved state in static properties that forward to one SaveUserData instance,
 * next to session-only values that ResetParams clears. Save writes that instance as JSON under the
 * d_user key. Load rebuilds it and then loads the unit MonsterData and stage StageData records it
 * refers to. Init or Load must run before any forwarding property is used. Unit and stage id lists
 * are int arrays that grow by copying. Stage ids are written as main*100+sub throughout, so main
 * 3, sub 5 is 305. Several methods turn progress into comma-separated strings, and SetStageDatas
 * rebuilds progress from strings of that kind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserData
{
	/// <summary>
	/// Backing instance for every forwarding property below. It is null until Init or Load assigns
	/// it, so reading those properties earlier throws.
	/// </summary>
	public static SaveUserData saveData;

    /// <summary>
    /// Storage key passed to LocalSaveManager when saving, loading and deleting the user record.
    /// </summary>
    public static readonly string dataName = "d_user";

    /// <summary>
    /// Each property here reads or writes the matching SaveUserData field. Changes stay in memory
    /// until Save runs.
    /// </summary>
    public static string clientVersion { get { return saveData.clientVersion; } set { saveData.clientVersion = value; } }
    public static string userId { get { return saveData.userId; } set { saveData.userId = value; } }
    public static int level { get { return saveData.level; } set { saveData.level = value; } }
    public static int exp { get { return saveData.exp; } set { saveData.exp = value; } }
    public static int score { get { return saveData.score; } set { saveData.score = value; } }
    public static int maxMonsterNum { get { return saveData.maxMonsterNum; } set { saveData.maxMonsterNum = value; } }
    public static int[] stageIndexes { get { return saveData.stageIndexes; } set { saveData.stageIndexes = value; } }
    public static int[] partyIndexes { get { return saveData.partyIndexes; } set { saveData.partyIndexes = value; } }
    public static int lastOpenUnitId { get { return saveData.lastOpenUnitId; } set { saveData.lastOpenUnitId = value; } }
    public static int tutorialProgress { get { return saveData.tutorialProgress; } set { saveData.tutorialProgress = value; } }
    public static int[] items { get { return saveData.items; } set { saveData.items = value; } }
    public static int gp { get { return saveData.gp; } set { saveData.gp = value; } }
    public static int coin { get { return saveData.coin; } set { saveData.coin = value; } }
    public static int bombNum { get { return saveData.bombNum; } set { saveData.bombNum = value; } }
    public static int openMainStage { get { return saveData.openMainStage; } set { saveData.openMainStage = value; } }
    public static int clearMainStageID {get {return saveData.clearMainStageId;} set { saveData.clearMainStageId = value;}}
   	public static int clearMainStageSubID {get {return saveData.clearMainStageSubId;} set { saveData.clearMainStageSubId = value;}}
    public static string pushToken { get { return saveData.pushToken; } set { saveData.pushToken = value; } }
    public static bool pushNotify { get { return saveData.pushNotify; } set { saveData.pushNotify = value; } }
    public static bool gpTutorial { get { return saveData.gpTutorial; } set { saveData.gpTutorial = value; } }
    public static bool ticketTutorial { get { return saveData.ticketTutorial; } set { saveData.ticketTutorial = value; } }
    
    public static int heartNum { get { return saveData.heartNum; } set {saveData.heartNum = value; } }
    /// <summary>
    /// Held as 14-digit yyyyMMddHHmmss text, the layout that DiffTime and AddTime take apart.
    /// </summary>
    public static string heartTime { get { return saveData.heartTime; } set {saveData.heartTime = value; } }
    public static int perfectTicketNum { get { return saveData.perfectTicketNum; } set { saveData.perfectTicketNum = value; } }
    public static string FaceBookID { get { return saveData.faceBookID; } set { saveData.faceBookID = value; } }
    public static string[] SendFaceBookID { get { return saveData.sendFaceBookID ; } set { saveData.sendFaceBookID  = value; } }
	public static string SendFaceBookTime { get { return saveData.sendFaceBookTime; } set { saveData.sendFaceBookTime = value; } }
	
	
    /// <summary>
    /// Formats with group separators for the current culture, so 1234567 becomes 1,234,567 under
    /// en-US, followed by the suffix.
    /// </summary>
    public static string coinString { get { return string.Format("{0:#,0} 枚", coin); } }

    /// <summary>
    /// The session-only values from here on are not stored in saveData. ResetParams clears all of
    /// them except FriendIDList, FriendListData and FriendListScoreSort.
    /// </summary>
    public static int selectStageMainId { get; set; } 
    public static int selectStageSubId { get; set; }
    
    public static int cost { get; set; }
    public static int life { get; set; }
    public static int clearTime { get; set; }
   
    public static bool isEnding { get ; set ; }
    public static bool isMainStageCleared { get ; set ; }
    public static bool IsLoginSucceed { get; set; }
    public static string[] FriendIDList { get; set; }
    public static string FaceBookIDLogin { get; set; }
    public static int OldUserStage { get; set; }
    public static FaceBookData[] FriendListData { get; set; }
    public static FaceBookData[] FriendListScoreSort { get; set; }

    public static void Init()
    {
        // This only replaces the object in memory; the stored record stays unchanged until Save.
        saveData = new SaveUserData();
	  	ResetParams ();
	}

    /// <summary>
    /// Deletes the stored user, unit and stage records, resets DataBase save tables and lets
    /// saveData reset itself. It then recreates stage records from stageIndexes and saves.
    /// DeleteDatas makes its DataBase lookups before ResetSaveDatas is called.
    /// </summary>
    public static void Refresh(List<int> unitIds)
    {
        DeleteDatas(unitIds);
        DataBase.ResetSaveDatas();
        saveData.Refresh();
        CreateNewStages();
        ResetParams();

        Save();
    }
    /// <summary>
    /// Runs the same sequence as Refresh, but calls saveData.Update in place of saveData.Refresh.
    /// </summary>
    public static void Update(List<int> unitIds)
    {
		DeleteDatas (unitIds);
      	DataBase.ResetSaveDatas();
        saveData.Update();
        CreateNewStages();
        ResetParams();

		Save ();
    }

    /// <summary>
    /// Deletes the stored user entry, the MonsterData of each given unit id and each stage record
    /// numbered 1 through the DataBase stage count. A null list skips the unit step. Every listed
    /// unit must be registered, and the stage loop expects a record at each number in that range.
    /// </summary>
    public static void DeleteDatas(List<int> unitIds)
    {
        LocalSaveManager.DeleteDatas(dataName);
        int unitCount = (unitIds == null) ? 0 : unitIds.Count;
        for (int i = 0; i < unitCount; i++)
        {
            DataBase.GetMonsterData(unitIds[i]).DeleteData();
        }
        for (int i = 1; i <= DataBase.GetSaveNum(DataBase.SaveNames.SAVE_STAGE); i++)
        {
            DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, i).DeleteData();
        }
    }

    public static void ResetParams()
    {
        selectStageMainId = 0;
        selectStageSubId = 0;
        
        cost = 0;
		life = 0;
		clearTime = 0;
		
        isEnding = false;
        isMainStageCleared = false;
        IsLoginSucceed = false;
        FaceBookIDLogin = string.Empty;
        OldUserStage = 0;
    }

    /// <summary>
    /// Default layout is 14 digits, so 14:05:09 ends in 140509. DiffTime and AddTime parse this
    /// same layout back from heartTime.
    /// </summary>
    public static string GetCurrentTime()
    {
        return GetCurrentTime("yyyyMMddHHmmss");
    }
    public static string GetCurrentTime(string formatString)
    {
        return DateTime.Now.ToString(formatString);
    }

    public static void Save()
    {
        try
        {
            // Written to slot 0, the same slot that Load reads.
            LocalSaveManager.SaveData(dataName, LitJson.Parser.ToJson(saveData), 0);
        }
        catch (Exception e)
        {
            // The error is only logged and not rethrown, so callers cannot tell that the save
            // failed.
            Debug.LogError("-- ERROR LocalSave UserData -- Message=" + e.Message +"   StackTrace=" + e.StackTrace);
        }
    }

    /// <summary>
    /// Reads slot 0 and parses it with MiniJSON into the dictionary that SaveUserData is built
    /// from, then loads units and stages. Any exception while building saveData deletes the stored
    /// user entry and returns false. A failed unit or stage load returns false but keeps the stored
    /// data.
    /// </summary>
    public bool Load()
    {
        string savedString = LocalSaveManager.LoadData(dataName, 0);
        try
        {
            saveData = new SaveUserData(MiniJSON.Json.Deserialize(savedString) as Dictionary<string, object>);
        }
        catch (Exception)
        {
            LHDebug.Log ("-- ERROR LocalLoad UserData --");
            LocalSaveManager.DeleteDatas(dataName);
            return false;
        }
        if (!LoadMonsters()) return false;
        if (!LoadStage()) return false;

        return true;
    }

    /// <summary>
    /// For each non-negative party id, registers a MonsterData (the id is passed as both
    /// constructor arguments) and loads it. Negative entries are skipped and a null array counts as
    /// success. The first failed load stops the loop and leaves earlier units registered.
    /// </summary>
    bool LoadMonsters()
    {
        if(saveData.partyIndexes == null) return true;
        for (int i = 0; i < saveData.partyIndexes.Length; i++)
        {
            if (saveData.partyIndexes[i] < 0)
                continue;

            MonsterData monsterData = new MonsterData(saveData.partyIndexes[i], saveData.partyIndexes[i]);
            DataBase.AddMonsterData(saveData.partyIndexes[i], monsterData);

            if (!monsterData.Load())
                return false;
        }

        return true;
    }

    bool LoadStage()
    {
        // An empty list becomes {1}, so stage 1 is always loaded.
        if (saveData.stageIndexes.Length == 0)
        {
            saveData.stageIndexes = new int[]{1};
        }

        for (int i = 0; i < saveData.stageIndexes.Length; i++)
        {
            if (saveData.stageIndexes[i] < 0)
                continue;
            StageMaster stageMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE, saveData.stageIndexes[i]) as StageMaster;
            // Each record is sized from its master's stageNum and loaded. Unlike CreateNewStages,
            // this does not add it to DataBase.
            StageData stageData = new StageData(saveData.stageIndexes[i], stageMaster.stageNum);

            if (!stageData.Load())
                return false;
        }

        return true;
    }

    #region ===AddUserData=============================================================
    /// <summary>
    /// Path for a new user: assigns an id from LHUtil.NewGuid and creates records from the party
    /// and stage ids already in saveData, so partyIndexes and stageIndexes must be non-null here.
    /// </summary>
    public static void Register()
    {
        userId = LHUtil.NewGuid();

        CreateNewMonsters();
        CreateNewStages();
        
        Save();
    }
    /// <summary>
    /// Creates, registers and saves a fresh MonsterData for each non-negative party id, without
    /// loading anything stored.
    /// </summary>
    static void CreateNewMonsters()
    {
        for (int i = 0; i < partyIndexes.Length; i++)
        {
            if (partyIndexes[i] < 0)
                continue;
            MonsterData data = new MonsterData(partyIndexes[i], partyIndexes[i]);
            DataBase.AddMonsterData(partyIndexes[i], data);
            data.Save();
        }
    }

    /// <summary>
    /// Unlike LoadStage, this registers each new StageData in DataBase before saving it, so later
    /// GetSaveData lookups find it.
    /// </summary>
    static void CreateNewStages()
    {
        for (int i = 0; i < stageIndexes.Length; i++)
        {
            if ( stageIndexes[i] < 0 ) continue;
            StageMaster stageMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE, stageIndexes[i]) as StageMaster;
            StageData stageData = new StageData(stageIndexes[i], stageMaster.stageNum);
            DataBase.AddSaveData(DataBase.SaveNames.SAVE_STAGE, stageIndexes[i], stageData);
            stageData.Save();
        }
    }

	/// <summary>
	/// unlockStage is main*100+sub. starNumStr holds one star digit per stage, read at position
	/// GetStageRealCount minus one. stageListStr and scoreListStr are parallel comma lists of stage
	/// keys and scores. Every stage up to the unlock point is opened, and its saved stars and max
	/// score are raised.
	/// </summary>
	public static void SetStageDatas(int unlockStage , string starNumStr ,string stageListStr ,string scoreListStr ) {
		// For example, 305 gives maxStageID 3 and subStageID 5.
		int maxStageID = unlockStage/100;
		int subStageID = unlockStage%100;
        // For example, "101,102" with "500,800" maps 101 to 500 and 102 to 800. scoreListStr needs
        // at least as many entries as stageListStr, and a repeated key makes Add throw.
        Dictionary<int ,int > stageMap = new Dictionary<int ,int >();
        if(!string.IsNullOrEmpty (stageListStr))
        {
    		string[] stageList = stageListStr.Split (',');
    		string[] scoreList = scoreListStr.Split (',');
            if(stageList.Length > 0)
            {
        		for (int index = 0; index < stageList.Length; index++) {
        			stageMap.Add (int.Parse (stageList[index]) , int.Parse (scoreList[index]));
                }
            }
        }
		for (int i = 1; i <= maxStageID; i++)
        {
            StageMaster stageMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE, i) as StageMaster;
            StageData stageData = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, i) as StageData;
			if(stageData == null)
            {
				// AddStage also registers the record and sets openMainStage to i.
				AddStage(i);
				stageData = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, i) as StageData;
            }

			// Earlier main stages are walked in full; the last one only up to subStageID.
			int stageNum = (i==maxStageID)? subStageID : stageMaster.stageNum;
           
          	for (int j = 1; j <= stageNum; j++)
            {
				int realCount = GetStageRealCount (i , j);
                OpenStage(i, j, true);
				// At the unlock point, the stage is marked cleared and processed when its real
				// count equals the length of starNumStr, so the last digit belongs to it. With
				// "3321" a real count of 4 goes on, while 5 stops the loop without reading a
				// digit.
				if(i==maxStageID && j==stageNum && realCount == starNumStr.Length)
                {
					clearMainStageID = i;
					clearMainStageSubID = j;
				}else if (i == maxStageID && j == stageNum) {
					break;
				}
                stageMaster.selectSubId = j;

				// For example, realCount 3 against "321" reads '1'.
				int starNum = int.Parse (starNumStr [realCount - 1].ToString ());
				// Saved stars only ever go up, and the record is saved only when they do.
				if (stageData.getRank [j - 1] < starNum) {
					stageData.getRank [j - 1] = starNum;
					stageData.Save();
                }

                // Tickets are added each time a three-star stage is processed here, even if its
                // saved rank was already 3.
                if(starNum == 3)
                {
                    perfectTicketNum += stageMaster.perfect_ticket;
                }
                
				int key = (i * 100) + j;

                if (stageMap.ContainsKey(key))
                {
                    // Stages missing from the list keep their current max score.
                    UpdateMaxScore(stageMap[key], i, j);
                }
          	}
		}
	}

	/// <summary>
	/// unitIds and unitLevels are parallel lists of equal length; each non-zero unit id deducts
	/// its ticket price, and only units with a level above zero are added and given that level.
	/// </summary>
	public static void SetUnitDatas(List<int> unitIds ,List<int> unitLevels)
    {
        for (int i = 0; i < unitIds.Count; i++)
        {
			if(unitIds[i] != 0)
            {
				MonsterMaster monsterMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_MONSTER, unitIds[i]) as MonsterMaster;
				// The price is deducted for any non-zero id, whatever its level.
				perfectTicketNum -= monsterMaster.ticket_price;
			}
            if(unitLevels[i] > 0)
            {
                // AddUnit ignores an id that is already in the party, but the level below is still
                // overwritten and saved.
                AddUnit(unitIds[i]);
                MonsterData monsterData = DataBase.GetMonsterData(unitIds[i]);
                monsterData.gradeLevel = unitLevels[i];
                monsterData.Save();
            }
		}
	}

    /// <summary>
    /// Copies partyIndexes into an array one larger and appends the id; a null array starts as a
    /// single element. It then creates, registers and saves a fresh MonsterData and saves the user
    /// record. An id already present returns at once, so its MonsterData is not recreated.
    /// </summary>
    public static void AddUnit(int inMasterId)
    {
        // すでに配列に追加されていれば何もしない
        if (partyIndexes == null)
        {
            partyIndexes = new int[]{inMasterId};
        }
        else
        {
            for (int i = 0; i < partyIndexes.Length; i++)
            {
                if (inMasterId == partyIndexes[i])
                    return;
            }

            int[] newOpenUnitIds = new int[partyIndexes.Length + 1];

            for (int i = 0; i < partyIndexes.Length; i++)
            {
                newOpenUnitIds[i] = partyIndexes[i];
            }
            partyIndexes = newOpenUnitIds;
            partyIndexes[partyIndexes.Length-1] = inMasterId;
        }

        // セーブデータ生成
        MonsterData monsterData = new MonsterData(inMasterId, inMasterId);
        DataBase.AddMonsterData(inMasterId, monsterData);

        Save();
        monsterData.Save();
    }

    /// <summary>
    /// Saves and returns true only when the id differs from lastOpenUnitId. Repeating the same id
    /// returns false without saving.
    /// </summary>
    public static bool OpenUnit(int inMasterId)
    {
        if (lastOpenUnitId != inMasterId)
        {
            lastOpenUnitId = inMasterId;
            Save();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Uses the same append-if-absent copy as AddUnit. A duplicate id returns before Save, so the
    /// user record is written only when something was added.
    /// </summary>
    public static void AddSendFaceBookId(string fbId)
    {
        if (SendFaceBookID == null)
        {
            SendFaceBookID = new string [] {fbId};
        }
        else
        {
            for (int i = 0; i < SendFaceBookID.Length; i++)
            {
                if (fbId == SendFaceBookID[i]) return;
            }

            string[] newOpenFacebookId = new string[SendFaceBookID.Length + 1];

            for (int i = 0; i < SendFaceBookID.Length; i++)
            {
                newOpenFacebookId[i] = SendFaceBookID[i];
            }
            SendFaceBookID = newOpenFacebookId;
            SendFaceBookID[SendFaceBookID.Length - 1] = fbId;
        }
        Save();
    }
    /// <summary>
    /// A main id already present returns without change. Otherwise it appends the id, creates,
    /// registers and saves a StageData sized from the master's stageNum, and saves the user record.
    /// openMainStage takes this id even when it is lower than the current value.
    /// </summary>
    public static void AddStage(int inStageMainId)
    {
        for (int i = 0; i < stageIndexes.Length; i++)
        {
            if (inStageMainId == stageIndexes[i])
                return;
        }
        int[] newOpenStageIds = new int[stageIndexes.Length + 1];
        for (int i = 0; i < stageIndexes.Length; i++)
        {
            newOpenStageIds[i] = stageIndexes[i];
        }
        stageIndexes = newOpenStageIds;
        stageIndexes[stageIndexes.Length - 1] = inStageMainId;
        StageMaster stageMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE, inStageMainId) as StageMaster;
        StageData stageData = new StageData(inStageMainId, stageMaster.stageNum);
        DataBase.AddSaveData(DataBase.SaveNames.SAVE_STAGE, inStageMainId, stageData);
        stageData.Save();
        openMainStage = inStageMainId;
        Save();
    }
    #endregion

    #region ===GetUserData=============================================================
    /// <summary>
    /// Linear search, so partyIndexes must be non-null.
    /// </summary>
    public static bool IsPartyUnitId(int inMasterId)
    {
        for (int i = 0; i < partyIndexes.Length; i++)
        {
            if (inMasterId == partyIndexes[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when any given id is in the party. The cost grows with the number of ids times
    /// the party size.
    /// </summary>
    public static bool IsPartyUnitId(int[] inMasterIds)
    {
        for (int i = 0; i < inMasterIds.Length; i++)
        {
            for (int j = 0; j < partyIndexes.Length; j++)
            {
                if ( inMasterIds[i]  == partyIndexes[j] )
                    return true;
            }
        }
        return false;
    }
    #endregion

    #region ===UpdateUserData==========================================================

    public static int GetMaxScore(int inStageMainId, int inStageSubId)
    {
        StageData stageData = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, inStageMainId) as StageData;
        // Sub ids start at 1, so sub 1 reads maxScore[0]. The main stage record must exist.
        return stageData.maxScore[inStageSubId - 1];
    }

    public static void UpdateMaxScore(int inScore, int inStageMainId, int inStageSubId)
    {
        StageData stageData = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, inStageMainId) as StageData;
        // Only a higher score replaces the stored one, and the stage record is saved only then.
        if (inScore > stageData.maxScore[inStageSubId - 1])
        {
            stageData.maxScore[inStageSubId - 1] = inScore;
            stageData.Save();
        }
    }

    /// <summary>
    /// Checks main stage ids only; sub-stage progress is not considered.
    /// </summary>
    public static bool IsOpenStage(int inStageMainId)
    {
        bool isOpen = false;
        foreach (int id in stageIndexes)
        {
            if (id == inStageMainId)
            {
                isOpen = true;
                break;
            }
        }
        return isOpen;
    }

    public static bool OpenStage(int mainStageId, int subStageId, bool isSaved= true)
    {
        // For example, (2, 4) becomes "2-4".
        string str = string.Format("{0}-{1}", mainStageId, subStageId);
        return OpenStage (str, isSaved);
    }

    /// <summary>
    /// A null, empty or "-1" string marks the ending, records openMainStage's current open sub
    /// stage as cleared and returns false. A main id with no record adds that stage and returns
    /// true. A sub id above openSubId moves progress forward and returns true. Everything else
    /// returns false.
    /// </summary>
    public static bool OpenStage(string inOpenStageString, bool isSaved = true)
    {
        if (string.IsNullOrEmpty(inOpenStageString) || inOpenStageString == "-1")
        {
            isEnding = true;
			clearMainStageID = openMainStage;
			StageData stageData = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, clearMainStageID) as StageData;
			clearMainStageSubID = stageData.openSubId;
            if (isSaved)Save();
            return false;
        }
		int[] openStageIds = Helper.FormatArrayIntFromString(inOpenStageString.Split('-'));
		// A string that does not give exactly two ids changes nothing.
		if (openStageIds.Length != 2)
			return false;

        StageData sd = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, openStageIds[0]) as StageData;
        if (sd == null)
        {
			// This branch ignores isSaved, because AddStage saves the user record itself.
			AddStage(openStageIds[0]);
            isMainStageCleared = true;
			clearMainStageID = 0;
			clearMainStageSubID = 0;
            return true;
        }

		// Sub ids only move forward: "3-2" when openSubId is already 4 changes nothing.
		if (sd.openSubId < openStageIds[1])
        {        
			sd.openSubId = openStageIds[1];
			clearMainStageID = 0;
			clearMainStageSubID = 0;
			// isSaved controls only the user record; the stage record is always saved below.
			if (isSaved)Save();
            sd.isPlayed = false;
            selectStageSubId = openStageIds[1];
            sd.Save();
            return true;
        }
        return false;
    }

	/// <summary>
	/// Once the tutorial has started, this reads the JSON and hash entries for version slot 0, user
	/// slot 0, each party unit and stages 1 through openMainStage. It wipes all PlayerPrefs and
	/// writes back only those entries. Every other key, including stage records above
	/// openMainStage, is lost.
	/// </summary>
	public static void BackUpLocalData()
    {
        if (tutorialProgress > 0)
        {
            // JSON keys are name_id and hash keys are name_id_dataOfHash, for example d_stage_2
            // and d_stage_2_dataOfHash.
            string keyVersion = string.Format ("{0}_{1}_{2}", "d_version", 0, "dataOfHash");
            string versionHash = PlayerPrefs.GetString (keyVersion);
            string keyNameVersion = string.Format ("{0}_{1}", "d_version", 0);
            string versionJson = PlayerPrefs.GetString (keyNameVersion);

            string key = string.Format ("{0}_{1}_{2}", "d_user", 0, "dataOfHash");
            string userHash = PlayerPrefs.GetString (key);
            string keyName = string.Format ("{0}_{1}", "d_user", 0);
            string userJson = PlayerPrefs.GetString (keyName);

            string[] keyMonsters = new string[partyIndexes.Length];
            string[] keyNameMonsters = new string[partyIndexes.Length];
            string[] monsterHashes = new string[partyIndexes.Length];
            string[] monsterJsons = new string[partyIndexes.Length];
            for (int i = 0; i < partyIndexes.Length; i++)
            {
                keyMonsters[i] = string.Format ("{0}_{1}_{2}", "d_monster", partyIndexes[i], "dataOfHash");
                monsterHashes[i] = PlayerPrefs.GetString (keyMonsters[i]);

                keyNameMonsters[i] = string.Format ("{0}_{1}", "d_monster", partyIndexes[i]);
                monsterJsons[i] = PlayerPrefs.GetString (string.Format ("{0}_{1}", "d_monster", partyIndexes[i]));
            }

            string[] keyStages = new string[openMainStage];
            string[] keyNameStages = new string[openMainStage];
            string[] stageHashes = new string[openMainStage];
            string[] stageJsons = new string[openMainStage];
            for (int i = 0; i < openMainStage; i++)
            {
                keyStages[i] = string.Format ("{0}_{1}_{2}", "d_stage", (i + 1), "dataOfHash");
                stageHashes[i] = PlayerPrefs.GetString (keyStages[i]);

                keyNameStages[i] = string.Format ("{0}_{1}", "d_stage", (i + 1));
                stageJsons[i] = PlayerPrefs.GetString (string.Format ("{0}_{1}", "d_stage", (i + 1)));
            }
            
            // Keys that were missing were read as empty strings, and they are written back as
            // empty strings.
            PlayerPrefs.DeleteAll ();
            
            // Untuk Versi
            PlayerPrefs.SetString (keyVersion, versionHash);
            PlayerPrefs.SetString (keyNameVersion, versionJson);
            // Untuk User
            PlayerPrefs.SetString (key, userHash);
            PlayerPrefs.SetString (keyName, userJson);


            for (int i = 0; i < monsterHashes.Length; i++)
            {
                PlayerPrefs.SetString (keyMonsters[i], monsterHashes[i]);
                PlayerPrefs.SetString (keyNameMonsters[i], monsterJsons[i]);
            }

            for (int i = 0; i < stageHashes.Length; i++)
            {
                PlayerPrefs.SetString (keyStages[i], stageHashes[i]);
                PlayerPrefs.SetString (keyNameStages[i], stageJsons[i]);
            }
        }
    }
	/// <summary>
	/// Builds "coins,stageIndex,stars,unitLevels". Because the coin part holds three fields and the
	/// unit part one field per unit master, the result has more commas than the four placeholders
	/// suggest.
	/// </summary>
	public static string GetLocalData()
	{
		// coin
		string coinStr = "{0},{1},{2}";
		// The coin count goes in the first slot on iPhone, the second on Android and the third
		// elsewhere. For example, 500 coins on Android gives "0,500,0".
		if (LHUtil.IsiPhone())
        {
			coinStr = string.Format(coinStr, coin, 0, 0);
		}
        else if (LHUtil.IsAndroid()) 
        {
			coinStr = string.Format(coinStr, 0, coin, 0);
		}
        else 
        {
			coinStr = string.Format(coinStr, 0, 0, coin);
		} 
		// Unit
		string unitStr;
		int mstrNum = DataBase.GetMasterNum(DataBase.MasterNames.MASTER_UNIT);
		string[] levels = new string[mstrNum];
		for (int index = 0 ;index < mstrNum ; index++) {
			levels[index] = "0";
			// With no party, unit 0 reports level 1 and all the others 0.
			if(partyIndexes == null)
            {
				if(index == 0)
                {
					levels[index] = "1";
				}
                else
                {
					levels[index] = "0";
				}
			}
            else
            {
				for(int partyIndex = 0 ; partyIndex < partyIndexes.Length ; partyIndex++)
                {
					// Party ids are matched against the master index, so id k fills position k.
					// Ids at or beyond mstrNum are not written.
					if(partyIndexes[partyIndex] == index)
                    {
						levels[index] = DataBase.GetMonsterData(partyIndexes[partyIndex]).gradeLevel.ToString();
					}
				}
			}
		}

		unitStr = string.Join(",", levels);
		// Before the tutorial starts, the index stays 101 and the star text stays empty.
		int stageIndex = 101;
		string stageListStr = string.Empty;
		if(tutorialProgress > 0)
        {
	        StageData stageData = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, openMainStage) as StageData;
	        int subStageID = stageData.openSubId;
	        stageIndex = openMainStage*100 + subStageID;

			for (int i = 1; i <= openMainStage; i++) {
                int mainStageNum = (i == openMainStage) ? subStageID : GetStageNum(i);
				for(int j = 1 ; j <= mainStageNum ; j++)
                {
					StageData cnfStageData = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, i) as StageData;
					// The newest open stage's digit is left out unless a cleared main stage is
					// recorded.
					if (i == openMainStage && j == mainStageNum && clearMainStageID <= 0) {
						break;
					}
					// Ranks are single digits joined with no separator, so ranks 3, 2, 3 give
					// "323". SetStageDatas reads this layout back character by character.
					stageListStr += cnfStageData.getRank [j - 1].ToString ();
				}
			}
        }
        else
        {
			stageListStr = string.Empty;
		}

		// For example, Android, 500 coins, no tutorial, three unit masters and no party give
		// "0,500,0,101,,1,0,0".
		return string.Format("{0},{1},{2},{3}" , coinStr , stageIndex , stageListStr , unitStr) ;
	}

	/// <summary>
	/// Looks up the sub-stage master stored under main*100+sub and returns its realStageCount.
	/// SetStageDatas uses that position to pick a star digit.
	/// </summary>
	public static int GetStageRealCount(int mainStageId , int subStageId)
    {
		StageSubMaster stageSubMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE_SUB , 
		                                                       mainStageId*100+subStageId) as StageSubMaster;
		return stageSubMaster.realStageCount;
	}
	public static int GetStageNum(int stageMainId)
    {
		StageMaster stageMaster = DataBase.GetMasterData(DataBase.MasterNames.MASTER_STAGE, stageMainId) as StageMaster;
		return stageMaster.stageNum;
	}

    /// <summary>
    /// Returns an empty string when no friend list is set; otherwise the ids joined with commas.
    /// </summary>
    public static string GetFriendsFBID()
    {
        string fbIdStr = string.Empty;
        if(FriendIDList != null)
        {
            fbIdStr = string.Join(",",FriendIDList);
        }
        return fbIdStr;
    }
    /// <summary>
    /// Lists each stage id from 101 up to openMainStage's open sub, joined with commas. The newest
    /// open stage is included only when it is also the recorded cleared stage. For example,
    /// openMainStage 2, stage 1 with three subs and openSubId 2 (not cleared) gives
    /// "101,102,103,201".
    /// </summary>
    public static string GetOpenStages()
    {
        StageData sd = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, openMainStage) as StageData;
        int subStageId = sd.openSubId;
        List<string> openStageList = new List<string>();

        for (int i = 1; i <= openMainStage; i++)
        {
            int stageNum = (i == openMainStage) ? subStageId : GetStageNum(i);
            for (int j = 1; j <= stageNum; j++)
            {
                if (i == openMainStage && j == stageNum)
                {
                    if (clearMainStageID == i && clearMainStageSubID == j)
                    {
                        openStageList.Add(((i * 100) + j).ToString());
                    }
                }
                else
                {
                    openStageList.Add(((i * 100) + j).ToString());
                }
            }
        }
        return string.Join(",", openStageList.ToArray());
    }

    /// <summary>
    /// Walks the stages the same way as GetOpenStages and keeps the same rule for the newest stage,
    /// but outputs max scores instead of ids.
    /// </summary>
    public static string GetPlayScore()
    {
        StageData sd = DataBase.GetSaveData(DataBase.SaveNames.SAVE_STAGE, openMainStage) as StageData;
        int subStageId = sd.openSubId;
        string playScoreStr = string.Empty;
        string symbol = string.Empty;
        for (int i = 1; i <= openMainStage; i++)
        {
            int stageNum;
            if (i == openMainStage)
            {
                stageNum = subStageId;
            }
            else
            {
                stageNum = GetStageNum(i);
            }
            for (int j = 1; j <= stageNum; j++)
            {
                // Only stage 1-1 is written without a leading comma, which keeps the list from
                // starting with one.
                if (i == 1 && j == 1)
                {
                    symbol = string.Empty;
                }
                else
                {
                    symbol = ",";
                }
                if (i == openMainStage && j == stageNum)
                {
                    if (clearMainStageID == i && clearMainStageSubID == j)
                    {
                        playScoreStr = playScoreStr + symbol + GetMaxScore(i, j);
                    }
                }
                else
                {
                    playScoreStr = playScoreStr + symbol + GetMaxScore(i, j);
                }
            }
        }
        return playScoreStr;
    }

    public static int GetSelectStageId()
    {
        // For example, main 2 with sub 7 gives 207.
        return (selectStageMainId * 100) + selectStageSubId;
    }

    /// <summary>
    /// Collects the FBIDs of friends whose parsed Stage_Unlock is strictly greater than
    /// GetSelectStageId. With 207 selected, 208 and 301 are kept but 207 is not. FriendListData
    /// must be set, and each Stage_Unlock must parse as an int.
    /// </summary>
    public static string GetFriendsSameStage()
    {
        List<string> fbidList = new List<string>();
        int stageId = GetSelectStageId();

        foreach (FaceBookData fbData in FriendListData)
        {
            int unlockStage = int.Parse(fbData.Stage_Unlock);
            if ( stageId < unlockStage)
            {
                fbidList.Add(fbData.FBID);
            }
        }
        return string.Join(",", fbidList.ToArray());
    }

    /// <summary>
    /// Splits 0xRRGGBB into bytes and scales each to 0..1 with alpha 1. For example, 0xFF8000 gives
    /// roughly (1, 0.502, 0).
    /// </summary>
    public static Color ColorHex(int inHexRGB)
    {
        float r = ((inHexRGB >> 16) & 0x0000FF);
        float g = ((inHexRGB >> 8) & 0x0000FF);
        float b = (inHexRGB & 0x0000FF);
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    /// <summary>
    /// Orders unit ids by their monster master's order value and keeps only orders 0 to 5. Slots
    /// for other orders stay 0 at the end, and two ids with the same order make Add throw. For
    /// example, ids {7,4} with orders {3,1} give {4,7}.
    /// </summary>
    public static int[] GetOrderUnit(int[] unitIds)
    {
        int unitCount = unitIds.Length;
        Dictionary<int, int> orderTable = new Dictionary<int, int>();
        for (int i = 0; i < unitCount; i++)
        {
           MonsterMaster mstr = DataBase.GetMasterData(DataBase.MasterNames.MASTER_MONSTER, unitIds[i]) as MonsterMaster;
            orderTable.Add(mstr.order, unitIds[i]);
        }
        
        int[] orderIds = new int[unitIds.Length];
        int currnetIdx = 0;

        for(int i = 0; i < 6; i++)
        {
            if (orderTable.ContainsKey(i))
            {
                orderIds[currnetIdx] = orderTable[i];
                currnetIdx ++;
            }
        }

        return orderIds;
    }

	/// <summary>
	/// Rewrites heartTime as "yyyy/MM/dd HH:mm:ss" for Convert.ToDateTime and returns local seconds
	/// from then until now; the value is positive once that moment has passed. heartTime must have
	/// at least 14 characters.
	/// </summary>
	public static double DiffTime() {
		string targetDtStr = heartTime.Substring(0, 4)+"/"+heartTime.Substring(4, 2)+"/"+
			heartTime.Substring(6, 2)+" " + heartTime.Substring(8, 2)+":"+
			heartTime.Substring(10, 2)+":"+heartTime.Substring(12, 2);
		DateTime targetDate = Convert.ToDateTime(targetDtStr);
		
		DateTime now = System.DateTime.Now;
		
		TimeSpan elapsed = now - targetDate;
		return elapsed.TotalSeconds;
	}
	/// <summary>
	/// Moves heartTime by sec seconds (a negative value moves it back) and returns the result in
	/// the same 14-digit layout, without storing it.
	/// </summary>
	public static string AddTime(int sec) {
		string targetDtStr = heartTime.Substring(0, 4)+"/"+heartTime.Substring(4, 2)+"/"+
			heartTime.Substring(6, 2)+" " + heartTime.Substring(8, 2)+":"+
			heartTime.Substring(10, 2)+":"+heartTime.Substring(12, 2);
		DateTime targetDate = Convert.ToDateTime(targetDtStr);
		
		targetDate = targetDate.AddSeconds (sec);
		return targetDate.ToString ("yyyyMMddHHmmss");
	}
    /// <summary>
    /// Takes the power-up master stored under id and lets it compute the score for the given level.
    /// </summary>
    public static int GetPowerUpScore(int id, int level)
    {
        PowerUpMaster powerUpMst = DataBase.GetMasterData(DataBase.MasterNames.MASTER_POWERUP, id) as PowerUpMaster;
        return powerUpMst.GetPowerUpScore(level);
    }
    
    #endregion
}
