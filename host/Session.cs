// One run of the game: the engine's part and no more. Starts the server stand-in and points the
// game at it, registers the scene table as the engine's scene loader, builds the boot object with
// the game's GameManager, then runs frames and feeds the input that the typed commands give.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public class Session
	{
		public GameServer.Server Server { get; private set; }

		/// <summary>Starts the game from its boot object; frames are run by the caller.</summary>
		public static Session Start()
		{
			Session s = new Session();
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			{
				s.Server = GameServer.Server.Start();
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", s.Server.Url);
			}
			Engine.Reset();
			PlayerPrefs.Reload();
			Engine.SceneLoader = Scenes.Load;
			Scenes.Load("Boot");
			return s;
		}

		public void Stop()
		{
			if (Server == null) return;
			Server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		}

		public void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Engine.Frame();
				Input.EndFrame();
			}
		}

		/// <summary>Runs frames until the condition holds, at most max frames; whether it held.</summary>
		public bool FramesUntil(Func<bool> condition, int max = 3000)
		{
			for (int i = 0; i < max && !condition(); i++) Frames(1);
			return condition();
		}

		/// <summary>The active control at a name or path, if any.</summary>
		public static IUIObject Control(string name)
		{
			GameObject go = GameObject.Find(name);
			return go == null ? null : go.GetComponents(typeof(Component)).OfType<IUIObject>().FirstOrDefault();
		}

		/// <summary>Presses a control, runs a frame, releases it and runs a frame; what happened.</summary>
		public string Tap(string name)
		{
			IUIObject c = Control(name);
			if (c == null) return "no control " + name;
			if (!c.controlIsEnabled) return name + " is disabled";
			if (!UIManager.instance.Press(c)) return "input is locked";
			Camera cam = Camera.main;
			if (cam != null) Input.mousePosition = cam.WorldToScreenPoint(((Component)c).transform.position);
			Input.SetMouseButton(0, true);
			Frames(1);
			Input.SetMouseButton(0, false);
			UIManager.instance.Release(c);
			Frames(1);
			return "tapped " + name;
		}

		public string Type(string name, string text)
		{
			GameObject go = GameObject.Find(name);
			UITextField field = go == null ? null : (UITextField)go.GetComponent(typeof(UITextField));
			if (field == null) return "no text field " + name;
			field.Text = text;
			return "typed into " + name;
		}

		/// <summary>Screen points are in the 960x640 space, origin top left, as the player sees it.</summary>
		static Vector2 ToScreen(float x, float y) { return new Vector2(x, Screen.height - y); }

		void Pointer(params Vector2[] points)
		{
			Input.touches = points.Select(p => new Touch { position = p, phase = TouchPhase.Moved }).ToArray();
			if (points.Length > 0) Input.mousePosition = points[0];
			Input.SetMouseButton(0, points.Length == 1);
			Frames(1);
		}

		public void Touch(float x, float y)
		{
			Pointer(ToScreen(x, y));
			Pointer();
		}

		/// <summary>Drags over ten frames; a drag that starts on a scroll list scrolls it.</summary>
		public void Drag(float x1, float y1, float x2, float y2)
		{
			Vector2 a = ToScreen(x1, y1), b = ToScreen(x2, y2);
			Camera cam = Camera.main;
			UIScrollList list = cam == null ? null : Engine.Objects.Where(g => g.activeInHierarchy)
				.Select(g => (UIScrollList)g.GetComponent(typeof(UIScrollList)))
				.FirstOrDefault(l => l != null && l.Contains(cam.ScreenToWorldPoint(a)));
			const int steps = 10;
			for (int i = 0; i <= steps; i++)
			{
				Pointer(a + (b - a) * ((float)i / steps));
				if (list != null && i > 0) list.ScrollBy((b.x - a.x) / steps * cam.orthographicSize * 2 / Screen.height);
			}
			Pointer();
		}

		/// <summary>Two fingers around the centre move apart by f pixels (together when negative).</summary>
		public void Pinch(float f)
		{
			Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f), d = new Vector2(100, 0);
			Pointer(c - d, c + d);
			Pointer(c - d - new Vector2(f / 2, 0), c + d + new Vector2(f / 2, 0));
			Pointer();
		}
	}
}
