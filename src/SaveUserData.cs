/*
 * Holds one player's saved progress as public fields and builds it either from fixed starting
 * values or from a string-keyed dictionary. The parameterless constructor sets the starting state.
 * The dictionary constructor runs it first, then overwrites only the keys that are present,
 * reading each value through its ToString text with int.Parse or bool.Parse, or through Helper for
 * arrays. Refresh and Update both reset progress fields on an existing instance. Both leave
 * clientVersion, userId, tutorialProgress, the push settings, the tutorial flags and the Facebook
 * fields untouched.
 */
using UnityEngine;


using System.Collections.Generic;

/// <summary>
/// Every field is public and read or written directly, so the dictionary keys must match the field
/// names exactly for the round trip to work.
/// </summary>
public class SaveUserData {

    // major version . minorversion . datastream version
    // ex. 0.0.1, 0.1.1, 1.0.0
    // 0.0.1 -> 0.0.2 data wipe
    // 0.0.2 -> 0.0.3 keep data
    public string clientVersion;

    public string userId;
    
    // ゲームレベル.
    public int level;
    public int exp;
    public int score;
    public int maxMonsterNum;
    /// <summary>
    /// Starts as a one-element array holding 1, in the constructor and in Refresh and Update alike,
    /// so a new or reset save is never an empty list.
    /// </summary>
    public int[] stageIndexes;
    public int[] partyIndexes;
    public int lastOpenUnitId;  // 前回開放したユニットID.
    public int tutorialProgress;
    /// <summary>
    /// Five counters that start at zero; every reset path builds a new five-slot array rather than
    /// clearing the old one.
    /// </summary>
    public int[] items;
    public int gp;
    public int coin;
    public int bombNum;
    public int openMainStage;
    public int clearMainStageId;
    public int clearMainStageSubId;
    public string pushToken;
    public bool pushNotify;
    public bool gpTutorial;     // ガチャチュートリアルした？.
    public bool ticketTutorial; // チュートリアル買えるチケットの説明したか.
    public int heartNum;        // スタミナ.
    /// <summary>
    /// Kept as text from UserData.GetCurrentTime; it is passed through as a string and never parsed
    /// here.
    /// </summary>
    public string heartTime;        // 保存した時間(千切って回復を算出するため).
    public int perfectTicketNum;    // 獲得済みパーフェクトチケットの数.
    
    public string faceBookID; //フェイスブックID
    public string[] sendFaceBookID; //フェイスブックにハートを送った履歴(配列)
    /// <summary>
    /// Starts as the text "0", not empty, so a reader that parses it as a number gets zero before
    /// any heart was sent.
    /// </summary>
    public string sendFaceBookTime; // 一番古いハートプレゼントの送信時間

    public SaveUserData () {
        clientVersion = string.Empty;
        userId = string.Empty;
    
        level   = 1;
        exp     = 0;
        score   = 0;
        maxMonsterNum = 4;
        stageIndexes = new int[] { 1 };
        partyIndexes = new int[] { };
        lastOpenUnitId = -1;
        // The enum is stored as an int so it can be written and read back with int.Parse like the
        // other counters.
        tutorialProgress = (int) TutorialManager.PROGRESS.NONE;
        items = new int[] { 0, 0, 0, 0, 0 };
        gp = 0;
        coin = 0;
        bombNum = 0;
        openMainStage = 1;
        clearMainStageId = 0;
        clearMainStageSubId = 0;
        pushToken = string.Empty;
        pushNotify = true;
        gpTutorial = false;
        ticketTutorial = false;
        heartNum = 5;
        // Stamped when the object is built, so a new save starts with five hearts timed from that
        // moment; a loaded save replaces it if the key is present.
        heartTime = UserData.GetCurrentTime();
        perfectTicketNum = 0;
        faceBookID = string.Empty;
        sendFaceBookID = new string[] {}; // 初期では送信できるので前回の送信リストに何も入っていない
        sendFaceBookTime = "0";
    }

    /// <summary>
    /// Defaults come from the other constructor, so a key that an older save lacks keeps the value
    /// set there.
    /// </summary>
    public SaveUserData (Dictionary <string, object> data) : this () {
        // エンジニア用データ.
        clientVersion = data.ContainsKey ("clientVersion") ? data["clientVersion"].ToString () : clientVersion;
        // ユーザーデータ.
        userId      = data.ContainsKey ("userId")       ? data["userId"].ToString ()       : userId;
        // int.Parse throws a FormatException if the stored text is not a whole number, so one bad
        // value aborts the whole load rather than falling back to the default.
        level       = data.ContainsKey ("level")        ? int.Parse (data["level"].ToString ())        : level;
        exp         = data.ContainsKey ("exp")          ? int.Parse (data["exp"].ToString ())          : exp;
        score       = data.ContainsKey ("score")        ? int.Parse (data["score"].ToString ())        : score;
        maxMonsterNum = data.ContainsKey ("maxMonsterNum") ? int.Parse (data["maxMonsterNum"].ToString ()) : maxMonsterNum;
        // Arrays go through Helper instead of int.Parse because the dictionary holds them as a
        // list object, not as a single value.
        stageIndexes = data.ContainsKey ("stageIndexes") ? Helper.FormatObjectToIntArray (data["stageIndexes"]) : stageIndexes;
        partyIndexes = data.ContainsKey ("partyIndexes") ? Helper.FormatObjectToIntArray (data["partyIndexes"]) : partyIndexes;
        lastOpenUnitId = data.ContainsKey ("lastOpenUnitId") ? int.Parse (data["lastOpenUnitId"].ToString ()) : lastOpenUnitId;
        tutorialProgress = data.ContainsKey ("tutorialProgress") ? int.Parse (data["tutorialProgress"].ToString ()) : tutorialProgress;
        items = data.ContainsKey ("items") ? Helper.FormatObjectToIntArray (data["items"]) : items;
        gp = data.ContainsKey ("gp") ? int.Parse (data["gp"].ToString ()) : gp;
        coin = data.ContainsKey ("coin") ? int.Parse (data["coin"].ToString ()) : coin;
        bombNum = data.ContainsKey ("bombNum") ? int.Parse (data["bombNum"].ToString ()) : bombNum;
        openMainStage = data.ContainsKey ("openMainStage") ? int.Parse (data["openMainStage"].ToString ()) : openMainStage;
        clearMainStageId = data.ContainsKey ("clearMainStageId") ? int.Parse (data["clearMainStageId"].ToString ()) : clearMainStageId;
        clearMainStageSubId = data.ContainsKey ("clearMainStageSubId") ? int.Parse (data["clearMainStageSubId"].ToString ()) : clearMainStageSubId;
        pushToken = data.ContainsKey ("pushToken") ? data["pushToken"].ToString () : pushToken;
        // bool.Parse accepts "True" or "False" in any letter case and throws on anything else,
        // such as "1".
        pushNotify = data.ContainsKey ("pushNotify") ? bool.Parse (data["pushNotify"].ToString ()) : pushNotify;
        gpTutorial = data.ContainsKey ("gpTutorial") ? bool.Parse(data["gpTutorial"].ToString ()) : gpTutorial;
        ticketTutorial = data.ContainsKey ("ticketTutorial") ? bool.Parse(data["ticketTutorial"].ToString ()) : ticketTutorial;
        heartNum = data.ContainsKey ("heartNum") ? int.Parse(data["heartNum"].ToString ()) : heartNum;
        heartTime = data.ContainsKey ("heartTime") ? data["heartTime"].ToString () : heartTime;
        perfectTicketNum = data.ContainsKey ("perfectTicketNum") ? int.Parse(data["perfectTicketNum"].ToString ()) : perfectTicketNum;
        faceBookID = data.ContainsKey ("faceBookID") ? data["faceBookID"].ToString () : faceBookID;
        sendFaceBookID = data.ContainsKey ("sendFaceBookID") ? Helper.FormatObjectToStringArray (data["sendFaceBookID"]) : sendFaceBookID;
        sendFaceBookTime = data.ContainsKey ("sendFaceBookTime") ? data["sendFaceBookTime"].ToString () : sendFaceBookTime;
    }

    /// <summary>
    /// Returns play progress, currency, items and hearts to the constructor's starting values;
    /// heartTime is re-stamped to now.
    /// </summary>
    public void Refresh()
    {
        level = 1;
        exp = 0;
        score = 0;
        maxMonsterNum = 4;
        stageIndexes = new int[] { 1 };
        partyIndexes = new int[] { };
        lastOpenUnitId = -1;
        items = new int[] { 0, 0, 0, 0, 0 };
        gp = 0;
        coin = 0;
        bombNum = 0;
        openMainStage = 1;
        clearMainStageId = 0;
        clearMainStageSubId = 0;
        heartNum = 5;
        heartTime = UserData.GetCurrentTime();
        perfectTicketNum = 0;
    }

    /// <summary>
    /// Covers fewer fields than Refresh: lastOpenUnitId, gp, bombNum, heartNum and heartTime keep
    /// their current values.
    /// </summary>
    public void Update()
    {
        // これからもうアップデートする気なさげな値をここで
        level = 1;
        exp = 0;
        score = 0;
        maxMonsterNum = 4;
        stageIndexes = new int[] { 1 };
        partyIndexes = new int[] { };
        items = new int[] { 0, 0, 0, 0, 0 };
        coin = 0;
        openMainStage = 1;
        clearMainStageId = 0;
        clearMainStageSubId = 0;
        perfectTicketNum = 0;
    }
}
