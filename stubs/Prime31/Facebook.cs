// Stand-in for the Prime31 Facebook plugin as the game calls it: FacebookBinding and
// FacebookManager (global), Prime31.Facebook (graph requests, profile pictures), HTTPVerb, Utils
// and P31Error. Sign-in is not rebuilt: the account named by the environment variable
// GAME_FACEBOOK_ACCOUNT ("id:name", optionally followed by ";friendId:friendName;...") signs in,
// and graph requests answer from it. Answers come on a later frame, through the FacebookManager
// object, as the plugin's do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>The signed-in account; only FacebookBinding signs in and out.</summary>
internal sealed class FacebookAccount
{
	public const string Variable = "GAME_FACEBOOK_ACCOUNT";

	public string id, name, accessToken;
	public readonly List<KeyValuePair<string, string>> friends = new List<KeyValuePair<string, string>>();

	internal static FacebookAccount Session;

	/// <summary>The account GAME_FACEBOOK_ACCOUNT names, or null when it is unset or has no id.</summary>
	public static FacebookAccount FromEnvironment()
	{
		string text = Environment.GetEnvironmentVariable(Variable);
		if (string.IsNullOrEmpty(text)) return null;
		FacebookAccount account = null;
		foreach (string entry in text.Split(';'))
		{
			if (entry.Trim() == "") continue;
			int colon = entry.IndexOf(':');
			string id = (colon < 0 ? entry : entry.Substring(0, colon)).Trim();
			string name = colon < 0 ? id : entry.Substring(colon + 1).Trim();
			if (account == null)
			{
				if (id == "") return null;
				account = new FacebookAccount { id = id, name = name, accessToken = "standin-token-" + id };
			}
			else if (id != "") account.friends.Add(new KeyValuePair<string, string>(id, name));
		}
		return account;
	}
}

public static class FacebookBinding
{
	static int requests;

	public static void init() { }

	/// <summary>Nothing to enable: the stand-in's request dialog never asks.</summary>
	public static void enableFrictionlessRequests() { }

	/// <summary>On a later frame: signs in the GAME_FACEBOOK_ACCOUNT account and raises
	/// sessionOpenedEvent, or raises loginFailedEvent when no account is set.</summary>
	public static void loginWithReadPermissions(string[] permissions)
	{
		FacebookManager.Instance.Later(() =>
		{
			FacebookAccount account = FacebookAccount.FromEnvironment();
			if (account == null)
			{
				Debug.Log("[Facebook] login failed: no account (" + FacebookAccount.Variable + " is not set)");
				FacebookManager.RaiseLoginFailed("no account: " + FacebookAccount.Variable + " is not set");
				return;
			}
			FacebookAccount.Session = account;
			Debug.Log("[Facebook] logged in as " + account.id + " (" + account.name + ")");
			FacebookManager.RaiseSessionOpened();
		});
	}

	public static bool isSessionValid() { return FacebookAccount.Session != null; }

	/// <summary>"" when logged out.</summary>
	public static string getAccessToken() { return FacebookAccount.Session == null ? "" : FacebookAccount.Session.accessToken; }

	public static void logout()
	{
		if (FacebookAccount.Session != null) Debug.Log("[Facebook] logged out");
		FacebookAccount.Session = null;
	}

	/// <summary>"apprequests": on a later frame, dialogCompletedWithUrlEvent gets
	/// fbconnect://success?request=N&amp;to%5B0%5D=id&amp;... with the ids of the "to" parameter
	/// (comma-separated) as the chosen recipients; logged out, or another dialog, a URL with
	/// error_code.</summary>
	public static void showDialog(string dialog, Dictionary<string, string> parameters)
	{
		string to;
		if (parameters == null || !parameters.TryGetValue("to", out to)) to = "";
		string[] ids = to.Split(',').Select(s => s.Trim()).Where(s => s != "").ToArray();
		FacebookManager.Instance.Later(() =>
		{
			string url;
			if (dialog != "apprequests" || FacebookAccount.Session == null)
				url = "fbconnect://success?error_code=1&error_message=" + Uri.EscapeDataString(FacebookAccount.Session == null ? "not logged in" : "unsupported dialog " + dialog);
			else
			{
				StringBuilder sb = new StringBuilder("fbconnect://success?request=").Append(++requests);
				for (int i = 0; i < ids.Length; i++) sb.Append("&to%5B").Append(i).Append("%5D=").Append(Uri.EscapeDataString(ids[i]));
				url = sb.ToString();
			}
			Debug.Log("[Facebook] dialog " + dialog + " to " + string.Join(",", ids) + ": " + url);
			FacebookManager.RaiseDialogCompleted(url);
		});
	}
}

public class FacebookManager : Prime31.AbstractManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<Prime31.P31Error> loginFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;

	internal static FacebookManager Instance { get { return Shared<FacebookManager>(); } }

	// Raise the events now (the stand-in plugin calls them on a later frame; tests may call them).
	public static void RaiseSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
	public static void RaiseLoginFailed(string message) { if (loginFailedEvent != null) loginFailedEvent(new Prime31.P31Error(message)); }
	public static void RaiseDialogCompleted(string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); }
}

namespace Prime31
{
	public enum HTTPVerb { GET }

	public class P31Error
	{
		public P31Error(string message) { this.message = message; }
		public string message { get; private set; }
		public override string ToString() { return message; }
	}

	public class Facebook
	{
		static readonly Facebook shared = new Facebook();
		public static Facebook instance { get { return shared; } }

		/// <summary>On a later frame: "me" answers Dictionary{id, name}, "me/friends"
		/// Dictionary{data: List of Dictionary{id, name}}, from the signed-in account; logged out or
		/// another path, an error text and null.</summary>
		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completion)
		{
			FacebookManager.Instance.Later(() =>
			{
				FacebookAccount me = FacebookAccount.Session;
				if (me == null) completion("not logged in", null);
				else if (path == "me") completion(null, Person(me.id, me.name));
				else if (path == "me/friends")
					completion(null, new Dictionary<string, object> { { "data", me.friends.Select(f => (object)Person(f.Key, f.Value)).ToList() } });
				else completion("unsupported graph path: " + path, null);
			});
		}

		static Dictionary<string, object> Person(string id, string name)
		{
			return new Dictionary<string, object> { { "id", id }, { "name", name } };
		}

		/// <summary>On a later frame, a blank 50x50 picture named after the user id.</summary>
		public void fetchProfileImageForUserId(string userId, Action<Texture2D> completion)
		{
			FacebookManager.Instance.Later(() => completion(new Texture2D(50, 50) { name = userId }));
		}
	}

	public static class Utils
	{
		/// <summary>Logs the object on one line; dictionaries and lists with their contents.</summary>
		public static void logObject(object obj) { Debug.Log(Describe(obj)); }

		static string Describe(object obj)
		{
			if (obj == null) return "null";
			if (obj is string) return (string)obj;
			IDictionary dict = obj as IDictionary;
			if (dict != null)
				return "{" + string.Join(", ", dict.Keys.Cast<object>().Select(k => k + ": " + Describe(dict[k]))) + "}";
			IEnumerable list = obj as IEnumerable;
			if (list != null) return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
			return obj.ToString();
		}
	}
}
