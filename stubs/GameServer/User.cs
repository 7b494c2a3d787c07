// Stands in for one player record of the game's server (which is not rebuilt): what the server
// keeps of a signed-in player for the run, read back by get/restore, update/userdata and friends.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class User
	{
		public int Id;								/// user_id
		public string Uuid;							/// device id (UserData.userId) last signed in with
		public string FacebookId;					/// null until a Facebook sign-in
		public string Token;						/// issued by the last login
		public int StageUnlock = 101;				/// open stage, main*100+sub
		public string Stars = string.Empty;			/// one star digit per cleared stage
		public SortedDictionary<int, int> Grades = new SortedDictionary<int, int>();	/// unit id -> grade level
		public SortedDictionary<int, int> Scores = new SortedDictionary<int, int>();	/// stage main*100+sub -> best score
		public bool PushFlag = true;
		public string RegId = string.Empty;
		public int CoinFree;						/// from the first local data, present codes
		public int CoinPaid;						/// from payments
		public HashSet<string> UsedCodes = new HashSet<string>();

		public int Coins { get { return CoinFree + CoinPaid; } }

		public int Score(int stage)
		{
			int score;
			return Scores.TryGetValue(stage, out score) ? score : 0;
		}

		/// Reads UserData.GetLocalData: "coins,coins,coins,stage_unlock,star digits,grade of unit 0,
		/// grade of unit 1,...", one coin slot per store; the unit id is the position. Null when malformed.
		public static User FromLocalData(string localData)
		{
			var parts = (localData ?? string.Empty).Split(',');
			var user = new User();
			int value;
			if (parts.Length < 5 || !int.TryParse(parts[3], out user.StageUnlock) || !parts[4].All(char.IsDigit)) return null;
			for (int i = 0; i < 3; i++)
			{
				if (!int.TryParse(parts[i], out value)) return null;
				user.CoinFree += value;
			}
			user.Stars = parts[4];
			for (int i = 5; i < parts.Length; i++)
			{
				if (!int.TryParse(parts[i], out value)) return null;
				if (value > 0) user.Grades[i - 5] = value;
			}
			return user;
		}

		/// Reads the parallel lists of update/userdata ("101,102" and "1200,800"). False when malformed.
		public bool ReadScores(string stages, string scores)
		{
			if (string.IsNullOrEmpty(stages)) return string.IsNullOrEmpty(scores);
			var stageList = stages.Split(',');
			var scoreList = (scores ?? string.Empty).Split(',');
			if (stageList.Length != scoreList.Length) return false;
			for (int i = 0; i < stageList.Length; i++)
			{
				int stage, score;
				if (!int.TryParse(stageList[i], out stage) || !int.TryParse(scoreList[i], out score)) return false;
				SetScore(stage, score);
			}
			return true;
		}

		/// Keeps the best score of a stage.
		public void SetScore(int stage, int score)
		{
			if (!Scores.ContainsKey(stage) || score > Scores[stage]) Scores[stage] = score;
		}

		/// Further on: a later open stage, or the same one with more stars.
		public bool IsAheadOf(User other)
		{
			return StageUnlock > other.StageUnlock
				|| StageUnlock == other.StageUnlock && Stars.Sum(c => c - '0') > other.Stars.Sum(c => c - '0');
		}

		/// Takes the progress of uploaded data; best scores of both are kept.
		public void TakeProgress(User uploaded)
		{
			StageUnlock = uploaded.StageUnlock;
			Stars = uploaded.Stars;
			Grades = uploaded.Grades;
			foreach (var score in uploaded.Scores) SetScore(score.Key, score.Value);
		}
	}
}
