// The network layer: NwBase.exec for the Nw* commands against the server stand-in (signed forms,
// reply entry), and the popups its error statuses bring up.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
	/// <summary>
	/// Start sets this to false and Then sets it to true; tests poll it with FramesUntil to learn
	/// when a request has ended.
	/// </summary>
	bool done;

	/// <summary>Starts a game coroutine on its owner; done turns true when it has ended.</summary>
	void Start(MonoBehaviour owner, IEnumerator routine)
	{
		done = false;
		// Then is run as the coroutine, so done turns true only after the whole request has ended,
		// including any wait on a popup.
		owner.StartCoroutine(Then(routine));
	}
	/// <summary>
	/// Yielding the nested enumerator runs it to its end before the next line sets done.
	/// </summary>
	IEnumerator Then(IEnumerator routine) { yield return routine; done = true; }

	/// <summary>Boots and waits until the title takes input.</summary>
	void BootToTitle()
	{
		Boot();
		// BootToTitle waits up to 300 frames for the title to unlock input.
		Assert.True(session.FramesUntil(() => !UIManager.instance.IsLocked, 300));
	}


	/// <summary>
	/// Returns null when no ErrorWindow is in the scene, which tests use as "no popup".
	/// </summary>
	static ErrorWindow Popup() { return (ErrorWindow)UnityEngine.Object.FindObjectOfType(typeof(ErrorWindow)); }
	/// <summary>
	/// Reads the first SpriteText under the window, which holds the message.
	/// </summary>
	static string PopupText(ErrorWindow w) { return ((SpriteText)w.GetComponentsInChildren(typeof(SpriteText))[0]).Text; }

	[Fact]
	public void CommandsSignTheirFormsAndReadTheReplyEntry()
	{
		Boot();
		// The user is registered under the booted player's id, so that /get/coin finds 120 free
		// and 30 paid coins.
		GameServer.User user = session.Server.AddUser(UserData.userId, null);
		user.CoinFree = 120;
		user.CoinPaid = 30;
		NetDataManager net = NetDataManager.Instance;

		Start(net, net.GetCoin());
		Assert.True(session.FramesUntil(() => done));
		// The fourth path is /get/coin, so Forms[3] is the form of that request.
		Assert.Equal(new[] { "/login/token", "/login/nofacebook", "/update/refreshpush", "/get/coin" }, session.Server.Received);
		Assert.Equal(NETWORK_STATUS.SUCCESS, NwBase.Status);
		var form = session.Server.Forms[3];
		Assert.Equal(UserData.userId, form["uuid"]);
		Assert.Equal("102", form["client_ver"]);
		// The form carries a token along with the id and client version.
		Assert.False(string.IsNullOrEmpty(form["token"]));
		// 120 free + 30 paid = 150 coins.
		Assert.Equal(150, UserData.coin);

		Restart();
		// The coin total is saved, so it is still 150 after a restart.
		Assert.Equal(150, UserData.coin);
	}

	[Fact]
	public void ConnectionAndServerErrorsShowThePopupAndTheRequestEnds()
	{
		BootToTitle();
		NetDataManager net = NetDataManager.Instance;
		string url = session.Server.Url;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
		try
		{
			Start(net, net.DoLoginConnect());
			Assert.True(session.FramesUntil(() => Popup() != null));
		}
		finally { Environment.SetEnvironmentVariable("GAME_SERVER_URL", url); }
		Assert.StartsWith("サーバーとの通信に失敗しました", PopupText(Popup()));
		// The connection popup has no update button; it is closed with Back.
		Assert.Null(GameObject.Find("Update/BtnUpdate"));
		session.Tap("Back/BtnBack");
		// The request ends only after the popup is closed.
		Assert.True(session.FramesUntil(() => done));
		Assert.Equal(NETWORK_STATUS.ERROR, NwBase.Status);

		// A login the server refuses (login/new needs a Facebook id): the same popup, then the
		// login ends without reading an entry it has not got.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// Console output is captured so the test can check that no exception was logged.
		Console.SetOut(log);
		try
		{
			Start(net, net.DoLoginNew());
			Assert.True(session.FramesUntil(() => Popup() != null));
			session.Tap("Back/BtnBack");
			Assert.True(session.FramesUntil(() => done));
		}
		finally { Console.SetOut(console); }
		// The failed connect reached no server, so only the login/new attempt's requests are
		// listed.
		Assert.Equal(new[] { "/login/token", "/login/new" }, session.Server.Received);
		Assert.Equal(NETWORK_STATUS.ERROR_PARAM, NwBase.Status);
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.Null(Popup());
	}

	[Fact]
	public void AReplyThatIsNoJsonObjectEndsTheRequestAndTheNextOneGoesOut()
	{
		BootToTitle();
		NetDataManager net = NetDataManager.Instance;
		string url = session.Server.Url;
		// Binding to port 0 lets the OS pick a free port; the listener is stopped so the
		// HttpListener can take that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string page = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(page + "/");
		listener.Start();
		// Only one context is accepted: the first request gets an HTML body instead of JSON.
		listener.BeginGetContext(r =>
		{
			HttpListenerContext c = listener.EndGetContext(r);
			byte[] body = System.Text.Encoding.UTF8.GetBytes("<html>Bad Gateway</html>");
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}, null);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", page);
		try
		{
			Start(net, net.DoLoginConnect());
			Assert.True(session.FramesUntil(() => done));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			listener.Close();
		}
		// A reply that is not a JSON object ends the request with NO_RESULT instead of an error
		// popup.
		Assert.Equal(NETWORK_STATUS.NO_RESULT, NwBase.Status);
		Start(net, net.DoLoginConnect());
		Assert.True(session.FramesUntil(() => done));
		Assert.Equal(NETWORK_STATUS.SUCCESS, NwBase.Status);
	}

	[Theory]
	[InlineData(30, "Update/BtnUpdate", "新しいバージョンが出ています。\nアップデートしてください。")]
	[InlineData(20, "PresentOk/BtnOk", "The server is under maintenance. Please try again later.")]
	public void NewVersionAndMaintenanceEndTheSession(int result, string button, string text)
	{
		BootToTitle();
		session.Server.ForcedResult = result;
		NetDataManager net = NetDataManager.Instance;
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		try
		{
			Start(net, net.DoLoginConnect());
			Assert.True(session.FramesUntil(() => Popup() != null));
			Assert.Equal(text, PopupText(Popup()));
			// Only the button tap is logged, so the Quit and OpenURL lines come from that tap.
			Console.SetOut(log);
			string tapped = session.Tap(button);
			Console.SetOut(console);
			Assert.Equal("tapped " + button, tapped);
			Assert.Contains("[Application] Quit", log.ToString());
			// The update button opens the server URL with /update.
			if (result == 30) Assert.Contains("[Application] OpenURL " + session.Server.Url + "/update", log.ToString());

			// The app has quit: no later request goes out.
			Start(net, net.DoLoginConnect());
			// After Quit, 30 frames pass with no new request: Received still holds only the first
			// login.
			session.Frames(30);
			Assert.Single(session.Server.Received);
		}
		finally
		{
			// The console is restored here too, in case an assertion fails while output is
			// redirected.
			Console.SetOut(console);
			// Quitting ends the process and its statics; here the next test runs in this one.
			typeof(NwBase).GetField("_network", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}
	}
}
