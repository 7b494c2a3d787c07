// Stands in for the game's HTTP server, which is not rebuilt. It listens on 127.0.0.1 and answers
// every command path of NwDefine with the JSON the matching Nw* class reads: "result" (an
// NETWORK_STATUS value), "message" on errors, "total" with lists, "entry". Replies are computed
// from the posted form and from what this run keeps in memory: players, their stages and scores,
// hearts waiting, present codes used, coins, inquiry mails. Nothing is saved between runs. A form
// whose "hash" is not the one NwBase signs it with is refused. The setting GAME_SERVER_RESULT
// (e.g. 20 maintenance, 30 new client version) makes every command answer that result;
// GAME_SERVER_PLAYERS ("facebookId:openStage,...", e.g. "1002:105") names players the server
// already knows, as friends who have played on other phones (each has cleared every stage before
// its open one and holds the first unit); GAME_SERVER_HEARTS ("sender:receiver,...", facebook
// ids, e.g. "1002:1001") the hearts that they have sent.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
	public class Server
	{
		/// NETWORK_STATUS values (src/APIConstants.cs).
		public const int SUCCESS = 0, ERROR_PARAM = 2, ERROR_NO_LOGIN = 4, ERROR_LESS_MEDAL = 12,
			ERROR_MAINTENANCE = 20, ERROR_CLIENT_VERSION = 30,
			ERROR_PAYMENT_ALREADY_PURCHASED = 40, ERROR_PAYMENT_RECEIPT_NOT_FOUND = 42;
		/// usestate of magazine/presentcode, cast by the client to Param.PresentStatus
		/// (OK = NO_USED = SUCCESS, CODEERROR, CODEGETTED, COINMAX).
		public const int CODE_OK = 0, CODE_WRONG = 1, CODE_USED = 2, CODE_COIN_MAX = 3;

		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, Func<NameValueCollection, Dictionary<string, object>>> commands;
		readonly List<User> users = new List<User>();
		readonly Dictionary<string, List<string>> hearts = new Dictionary<string, List<string>>();	/// receiver facebook id -> senders
		readonly List<Inquiry> inquiries = new List<Inquiry>();
		readonly HashSet<string> receipts = new HashSet<string>();
		readonly List<string> received = new List<string>();
		readonly List<NameValueCollection> forms = new List<NameValueCollection>();

		public string Url { get; private set; }
		/// When set, every command answers this result (e.g. 20 maintenance, 30 new client version),
		/// with a maintenance text, or for 30 the update URL.
		public int? ForcedResult { get; set; }
		public int CoinMax { get; set; } = 9999;
		/// The key NwBase signs its forms with (NwDefine.SECRET_KEY).
		public string SecretKey { get; set; } = "YOUR_SECRET_KEY";
		/// Present code (16 letters or digits; separators are dropped) -> coins. Each is usable once per player.
		public Dictionary<string, int> PresentCodes { get; } = new Dictionary<string, int> {
			{ "1111222233334444", 100 }, { "5555666677778888", 500 }, { "9999000099990000", 9999 } };
		/// Store product id -> coins, matched inside the payment receipt (from the coin master).
		public Dictionary<string, int> Products { get; } = new Dictionary<string, int>();
		/// Param.Items value -> what update/useitem sells (from the item master; GP items cost no coins).
		public Dictionary<int, ShopItem> Items { get; } = new Dictionary<int, ShopItem>();

		/// The server sells what the game's own master tables list: items (m_item) and coin packs (m_coin).
		void LoadMasterTables()
		{
			foreach (string[] row in Rows("m_item"))
			{
				int value = (int)float.Parse(row[4], CultureInfo.InvariantCulture);
				Items[int.Parse(row[0])] = new ShopItem(row[2].Trim() == "1" ? int.Parse(row[3]) : 0, value, value);
			}
			foreach (string[] row in Rows("m_coin"))
				Products[row[7].Trim()] = int.Parse(row[6]);
		}

		static IEnumerable<string[]> Rows(string table)
		{
			string file = Path.Combine(UnityEngine.Resources.Folder, "MasterData", table + ".txt");
			return File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Split(','));
		}

		Server(string url)
		{
			Url = url;
			int forced;
			if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_RESULT"), out forced)) ForcedResult = forced;
			int[] stages = Rows("m_stage_sub").Select(row => int.Parse(row[0]) * 100 + int.Parse(row[1])).ToArray();
			foreach (string player in Split(Environment.GetEnvironmentVariable("GAME_SERVER_PLAYERS")))
			{
				string[] parts = player.Split(':');
				User user = AddUser(NewKey(), parts[0]);
				user.StageUnlock = int.Parse(parts[1]);
				user.Grades[0] = 1;	// the first unit at grade 1, which every player's upload carries
				// The player has cleared every stage of the stage master before its open one: 3 stars
				// and a plain score each, one star digit a stage as UserData.GetLocalData uploads them.
				foreach (int stage in stages.Where(id => id < user.StageUnlock))
				{
					user.Stars += "3";
					user.Scores[stage] = 1000;
				}
			}
			foreach (string heart in Split(Environment.GetEnvironmentVariable("GAME_SERVER_HEARTS")))
			{
				string[] parts = heart.Split(':');
				AddHeart(parts[0], parts[1]);
			}
			LoadMasterTables();
			listener.Prefixes.Add(url + "/");
			commands = new Dictionary<string, Func<NameValueCollection, Dictionary<string, object>>> {
				{ "/login/token", Connect },
				{ "/login/new", f => Login(f, true) },
				{ "/login/old", f => Login(f, true) },
				{ "/login/restore", f => Login(f, true) },
				{ "/login/nofacebook", f => Login(f, false) },
				{ "/update/userdata", ForUser(UpdateData) },
				{ "/get/restore", ForUser(Restore) },
				{ "/update/refreshscore", ForUser(RefreshScore) },
				{ "/update/refreshpush", ForUser(RefreshPush) },
				{ "/update/useitem", ForUser(UseItem) },
				{ "/update/inquiry", SendMail },
				{ "/magazine/presentcode", ForUser(PresentCode) },
				{ "/heart/sent", ForUser(SendHeart) },
				{ "/heart/accept", ForUser(AcceptHeart) },
				{ "/get/friendingame", ForUser(FriendsInGame) },
				{ "/get/scoresort", ForUser(ScoreSort) },
				{ "/get/coin", ForUser(GetCoin) },
				{ "/payment/ios", ForUser(Payment) },
			};
		}

		public static Server Start()
		{
			for (int attempt = 0; ; attempt++)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				var server = new Server("http://127.0.0.1:" + port);
				try
				{
					server.listener.Start();
				}
				catch (HttpListenerException) when (attempt < 10)
				{
					continue;	// the port was taken meanwhile
				}
				Task.Run(server.Serve);
				return server;
			}
		}

		public void Stop()
		{
			listener.Close();
		}

		#region -- read access for tests

		public IReadOnlyList<Inquiry> Inquiries { get { lock (users) return inquiries.ToList(); } }
		/// Command paths in the order they came in.
		public IReadOnlyList<string> Received { get { lock (users) return received.ToList(); } }
		/// The posted forms, in the same order.
		public IReadOnlyList<NameValueCollection> Forms { get { lock (users) return forms.ToList(); } }

		/// The player with this facebook id, else the last signed in with this uuid.
		public User FindUser(string facebookIdOrUuid)
		{
			lock (users) return users.FirstOrDefault(u => u.FacebookId == facebookIdOrUuid) ?? users.LastOrDefault(u => u.Uuid == facebookIdOrUuid);
		}

		/// Facebook ids of the senders of hearts waiting for this facebook id.
		public IReadOnlyList<string> HeartsWaiting(string facebookId)
		{
			lock (users) return Hearts(facebookId);
		}

		/// Registers a player as a first login would, e.g. a friend for a test.
		public User AddUser(string uuid, string facebookId)
		{
			lock (users)
			{
				var user = new User { Id = users.Count + 1, Uuid = uuid, FacebookId = facebookId };
				users.Add(user);
				return user;
			}
		}

		#endregion

		async Task Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
				{
					return;	// stopped
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
					context.Response.Abort();	// the client sees a connection error
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			var form = HttpUtility.ParseQueryString(body);
			string path = context.Request.Url.AbsolutePath.TrimEnd('/');
			Dictionary<string, object> reply;
			lock (users)
			{
				received.Add(path);
				forms.Add(form);
				if (ForcedResult.HasValue) reply = Fail(ForcedResult.Value, DefaultMessage(ForcedResult.Value));
				else if (!commands.TryGetValue(path, out var command)) reply = null;
				else if (string.IsNullOrEmpty(form["uuid"])) reply = Fail(ERROR_PARAM, "no uuid");
				else if (form["hash"] != Hash(body, context.Request.Url.AbsolutePath)) reply = Fail(ERROR_PARAM, "bad hash");
				else reply = command(form);
			}
			if (reply == null)
			{
				context.Response.StatusCode = 404;
				reply = Fail(ERROR_PARAM, "unknown command " + path);
			}
			var bytes = JsonSerializer.SerializeToUtf8Bytes(reply);
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		string DefaultMessage(int result)
		{
			if (result == ERROR_CLIENT_VERSION) return Url + "/update";	// the client opens it as the store page
			if (result == ERROR_MAINTENANCE) return "SvMsg:The server is under maintenance. Please try again later.";
			return "error " + result;
		}

		/// NwBase's signature: HMAC-SHA256 (lower-case hex) of the form text before "&hash=", its
		/// %-escapes in upper case, followed by the command path as the client wrote it.
		string Hash(string body, string commandPath)
		{
			int end = body.LastIndexOf("&hash=", StringComparison.Ordinal);
			string text = Regex.Replace(end < 0 ? body : body.Substring(0, end), "%[a-z0-9][a-z0-9]", m => m.Value.ToUpperInvariant()) + commandPath;
			using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SecretKey)))
				return string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
		}

		static Dictionary<string, object> Fail(int result, string message)
		{
			return new Dictionary<string, object> { { "result", result }, { "message", message } };
		}

		static Dictionary<string, object> Ok(object entry = null, int? total = null)
		{
			var reply = new Dictionary<string, object> { { "result", SUCCESS } };
			if (total.HasValue) reply["total"] = total.Value;
			if (entry != null) reply["entry"] = entry;
			return reply;
		}

		/// The caller: by the posted facebook id when there is one, else by uuid.
		User Caller(NameValueCollection form)
		{
			string facebookId = form["facebookid"];
			return string.IsNullOrEmpty(facebookId) ? users.LastOrDefault(u => u.Uuid == form["uuid"])
				: users.FirstOrDefault(u => u.FacebookId == facebookId);
		}

		Func<NameValueCollection, Dictionary<string, object>> ForUser(Func<User, NameValueCollection, Dictionary<string, object>> command)
		{
			return form => {
				var user = Caller(form);
				return user == null ? Fail(ERROR_NO_LOGIN, "not logged in") : command(user, form);
			};
		}

		#region -- commands

		/// login/token: a login hash and token; present_state 1 shows the present code button.
		Dictionary<string, object> Connect(NameValueCollection form)
		{
			return Ok(new Dictionary<string, object> {
				{ "hash", NewKey() }, { "token", NewKey() }, { "present_state", PresentCodes.Count > 0 ? 1 : 0 } });
		}

		/// login/new, old, restore, nofacebook: finds the player (a Facebook id joins the device's
		/// player without one) or registers one from the posted local data.
		Dictionary<string, object> Login(NameValueCollection form, bool withFacebook)
		{
			string uuid = form["uuid"], facebookId = form["facebookid"];
			if (withFacebook && string.IsNullOrEmpty(facebookId)) return Fail(ERROR_PARAM, "no facebookid");
			var user = Caller(form);
			if (user == null && !string.IsNullOrEmpty(facebookId))
			{
				user = users.LastOrDefault(u => u.Uuid == uuid && u.FacebookId == null);
				if (user != null) user.FacebookId = facebookId;
			}
			if (user == null)
			{
				var local = User.FromLocalData(form["localdata"]);
				if (local == null) return Fail(ERROR_PARAM, "bad localdata");
				user = AddUser(uuid, string.IsNullOrEmpty(facebookId) ? null : facebookId);
				user.TakeProgress(local);
				user.CoinFree = local.CoinFree;
			}
			user.Uuid = uuid;
			user.Token = NewKey();
			return Ok(new Dictionary<string, object> { { "uuid", user.Uuid }, { "token", user.Token } });
		}

		/// update/userdata: keeps the uploaded progress unless the kept one is further on; then
		/// isEdit "1" tells the client to take the kept one.
		Dictionary<string, object> UpdateData(User user, NameValueCollection form)
		{
			var uploaded = User.FromLocalData(form["localdata"]);
			if (uploaded == null || !uploaded.ReadScores(form["stages"], form["scores"])) return Fail(ERROR_PARAM, "bad userdata");
			bool edit = user.IsAheadOf(uploaded);
			if (!edit) user.TakeProgress(uploaded);
			user.RegId = form["regid"] ?? user.RegId;
			var entry = PlayerEntry(user);
			entry["isEdit"] = edit ? "1" : "0";
			return Ok(entry);
		}

		/// get/restore: what was kept for this player.
		Dictionary<string, object> Restore(User user, NameValueCollection form)
		{
			user.RegId = form["regid"] ?? user.RegId;
			return Ok(PlayerEntry(user));
		}

		Dictionary<string, object> PlayerEntry(User user)
		{
			var entry = CoinEntry(user);
			entry["push_flag"] = user.PushFlag ? "1" : "0";
			entry["stage_unlock"] = user.StageUnlock;
			entry["star_num"] = user.Stars;
			entry["stagelist"] = string.Join(",", user.Scores.Keys);
			entry["scorelist"] = string.Join(",", user.Scores.Values);
			entry["grade_array"] = user.Grades.Select(g => new { unit_id = g.Key, grade = g.Value }).ToList();
			entry["heartall_array"] = Hearts(user.FacebookId).Select(id => new { facebook_id = id }).ToList();
			return entry;
		}

		/// The client adds coin_free to the slot of its own store, so paid coins go in every slot.
		static Dictionary<string, object> CoinEntry(User user)
		{
			return new Dictionary<string, object> {
				{ "coin_free", user.CoinFree }, { "coin_ios", user.CoinPaid }, { "coin_android", user.CoinPaid }, { "coin_amazon", user.CoinPaid } };
		}

		/// update/refreshscore: currentstage (main*100+sub) and newscore; the best is kept.
		Dictionary<string, object> RefreshScore(User user, NameValueCollection form)
		{
			int stage, score;
			if (!int.TryParse(form["currentstage"], out stage) || !int.TryParse(form["newscore"], out score)) return Fail(ERROR_PARAM, "bad score");
			user.SetScore(stage, score);
			return Ok();
		}

		/// update/refreshpush: pushflag is bool.ToString() ("True"/"False").
		Dictionary<string, object> RefreshPush(User user, NameValueCollection form)
		{
			string flag = form["pushflag"] ?? string.Empty;
			user.PushFlag = flag == "1" || flag.Equals("true", StringComparison.OrdinalIgnoreCase);
			user.RegId = form["reg_id"] ?? user.RegId;
			return Ok();
		}

		/// update/useitem: sells the item for coins (free ones first).
		Dictionary<string, object> UseItem(User user, NameValueCollection form)
		{
			int type;
			ShopItem item;
			if (!int.TryParse(form["itemtype"], out type) || !Items.TryGetValue(type, out item)) return Fail(ERROR_PARAM, "bad itemtype");
			if (user.Coins < item.Price) return Fail(ERROR_LESS_MEDAL, "not enough coins");
			int fromFree = Math.Min(user.CoinFree, item.Price);
			user.CoinFree -= fromFree;
			user.CoinPaid -= item.Price - fromFree;
			return Ok(new Dictionary<string, object> {
				{ "dbcoin", user.Coins }, { "dbid", type }, { "dbvalue", item.Value }, { "dbnum", item.Num } });
		}

		/// update/inquiry: the mail is kept.
		Dictionary<string, object> SendMail(NameValueCollection form)
		{
			inquiries.Add(new Inquiry { Uuid = form["uuid"], FacebookId = form["facebookid"], Address = form["mail_address"], Message = form["mail_message"] });
			return Ok();
		}

		/// magazine/presentcode: coins of a valid code, once per player.
		Dictionary<string, object> PresentCode(User user, NameValueCollection form)
		{
			string code = new string((form["code"] ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
			int coins, state;
			if (!PresentCodes.TryGetValue(code, out coins)) state = CODE_WRONG;
			else if (user.UsedCodes.Contains(code)) state = CODE_USED;
			else if (user.Coins + coins > CoinMax) state = CODE_COIN_MAX;
			else
			{
				state = CODE_OK;
				user.UsedCodes.Add(code);
				user.CoinFree += coins;
			}
			var entry = CoinEntry(user);
			entry["usestate"] = state;
			return Ok(entry);
		}

		/// heart/sent: one heart from the sender waits for each id in acceptfacebookids.
		Dictionary<string, object> SendHeart(User user, NameValueCollection form)
		{
			string sender = form["senderfacebookid"];
			if (string.IsNullOrEmpty(sender)) return Fail(ERROR_PARAM, "no senderfacebookid");
			foreach (string receiver in Split(form["acceptfacebookids"])) AddHeart(sender, receiver);
			return Ok();
		}

		void AddHeart(string sender, string receiver)
		{
			if (!hearts.ContainsKey(receiver)) hearts[receiver] = new List<string>();
			if (!hearts[receiver].Contains(sender)) hearts[receiver].Add(sender);
		}

		/// heart/accept: the hearts waiting for the caller, which are then cleared.
		Dictionary<string, object> AcceptHeart(User user, NameValueCollection form)
		{
			var senders = Hearts(user.FacebookId);
			if (user.FacebookId != null) hearts.Remove(user.FacebookId);
			return Ok(new Dictionary<string, object> { { "heartall_array", senders.Select(id => new { facebook_id = id }).ToList() } }, senders.Count);
		}

		List<string> Hearts(string facebookId)
		{
			return facebookId != null && hearts.TryGetValue(facebookId, out var senders) ? senders.ToList() : new List<string>();
		}

		/// get/friendingame: the posted friends who are players, with their open stage.
		Dictionary<string, object> FriendsInGame(User user, NameValueCollection form)
		{
			var friends = Players(form["friendsfacebookid"]).Where(f => f != user).Select(f => FriendEntry(f, f.StageUnlock)).ToList();
			return Ok(new Dictionary<string, object> { { "friendsingame_array", friends } }, friends.Count);
		}

		/// get/scoresort: the caller and the posted friends with their best score of the stage
		/// posted as stage_unlock, best first.
		Dictionary<string, object> ScoreSort(User user, NameValueCollection form)
		{
			int stage;
			if (!int.TryParse(form["stage_unlock"], out stage)) return Fail(ERROR_PARAM, "bad stage_unlock");
			var ranking = new[] { user }.Concat(Players(form["friendssamestage"])).Distinct()
				.OrderByDescending(p => p.Score(stage)).Select(p => FriendEntry(p, stage)).ToList();
			return Ok(new Dictionary<string, object> { { "friendsscoresort_array", ranking } }, ranking.Count);
		}

		IEnumerable<User> Players(string facebookIds)
		{
			return Split(facebookIds).Distinct().Select(id => users.FirstOrDefault(u => u.FacebookId == id)).Where(u => u != null);
		}

		static object FriendEntry(User player, int stage)
		{
			return new { uuid = player.Uuid, user_id = player.Id, facebook_id = player.FacebookId, stage_unlock = player.StageUnlock,
				currentstage = stage, currentstagescore = player.Score(stage) };
		}

		/// get/coin
		Dictionary<string, object> GetCoin(User user, NameValueCollection form)
		{
			return Ok(CoinEntry(user));
		}

		/// payment/ios: adds the coins of the product named in the receipt (plain or base64 text);
		/// a receipt counts once.
		Dictionary<string, object> Payment(User user, NameValueCollection form)
		{
			string receipt = form["receipt"];
			if (string.IsNullOrEmpty(receipt)) return Fail(ERROR_PARAM, "no receipt");
			if (receipts.Contains(receipt)) return Fail(ERROR_PAYMENT_ALREADY_PURCHASED, "already purchased");
			string text = receipt;
			try
			{
				text += "\n" + Encoding.UTF8.GetString(Convert.FromBase64String(receipt));
			}
			catch (FormatException)
			{
			}
			var product = Products.Keys.Where(text.Contains).OrderByDescending(id => id.Length).FirstOrDefault();
			if (product == null) return Fail(ERROR_PAYMENT_RECEIPT_NOT_FOUND, "no product in receipt");
			receipts.Add(receipt);
			user.CoinPaid += Products[product];
			return Ok(new Dictionary<string, object> { { "coin", user.Coins } });
		}

		#endregion

		static IEnumerable<string> Split(string ids)
		{
			return (ids ?? string.Empty).Split(',').Select(id => id.Trim()).Where(id => id.Length > 0);
		}

		static string NewKey()
		{
			return Guid.NewGuid().ToString("N");
		}
	}

	/// An inquiry mail as posted by update/inquiry.
	public class Inquiry
	{
		public string Uuid, FacebookId, Address, Message;
	}

	/// What update/useitem sells: price in coins, the value the client sets (held flag, or the
	/// ticket count of a refill) and the count it adds (bombs).
	public class ShopItem
	{
		public int Price, Value, Num;

		public ShopItem(int price, int value, int num)
		{
			Price = price;
			Value = value;
			Num = num;
		}
	}
}
