// Stand-in for the Unity engine's rendering, audio, animation, camera and physics components and
// assets. Nothing is drawn or played: each holds what is written to it and reads it back; clips
// and animations run for a fixed game time so that code waiting for their end goes on; the camera
// maps screen pixels to its orthographic view; a ray hits the nearest box collider.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Texture : Object
	{
		public virtual int width { get { return 64; } }
		public virtual int height { get { return 64; } }
	}

	/// <summary>Art is not loaded headless: a blank placeholder of a fixed size.</summary>
	public class Texture2D : Texture
	{
		int w = 64, h = 64;
		public Texture2D() { }
		public Texture2D(int width, int height) { w = width; h = height; }
		public override int width { get { return w; } }
		public override int height { get { return h; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	/// <summary>A placeholder clip: two seconds long.</summary>
	public class AudioClip : Object
	{
		public float length { get { return 2f; } }
	}

	/// <summary>Plays nothing; its position runs with game time from Play to the clip's end (or
	/// round and round when looping) until Stop.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float pitch = 1;
		bool playing;
		float startedAt, startOffset;

		float Elapsed { get { return startOffset + (Time.time - startedAt) * pitch; } }
		float Length { get { return clip == null ? 0 : clip.length; } }

		public bool isPlaying { get { return playing && (loop || Elapsed < Length); } }
		public float time
		{
			get { return !playing ? startOffset : loop && Length > 0 ? Elapsed % Length : Math.Min(Elapsed, Length); }
			set { startOffset = value; startedAt = Time.time; }
		}
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; startOffset = 0; }
		public void Pause() { startOffset = time; playing = false; }
	}

	/// <summary>Plays a named clip for half a second of game time, so waiting code goes on.</summary>
	public class Animation : Behaviour
	{
		public const float ClipLength = 0.5f;
		public string clipName = "default";
		string playing;
		float endTime;

		public bool isPlaying { get { return playing != null && Time.time < endTime; } }
		public bool IsPlaying(string name) { return isPlaying && playing == name; }
		public bool Play() { return Play(clipName); }
		public bool Play(string name)
		{
			playing = name;
			endTime = Time.time + ClipLength;
			return true;
		}
		public void Stop() { playing = null; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		/// <summary>The box collider nearest the ray's origin along z whose box holds the ray's x and y.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			BoxCollider best = null;
			foreach (BoxCollider b in Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()))
			{
				Vector3 c = b.transform.TransformPoint(b.center), s = Vector3.Scale(b.size, b.transform.lossyScale);
				if (Math.Abs(ray.origin.x - c.x) * 2 <= Math.Abs(s.x) && Math.Abs(ray.origin.y - c.y) * 2 <= Math.Abs(s.y)
					&& (best == null || c.z < best.transform.position.z))
					best = b;
			}
			if (best == null) return false;
			hit.transform = best.transform;
			return true;
		}
	}

	/// <summary>An orthographic camera: one world unit is a screen pixel at orthographicSize = Screen.height / 2.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 320;

		public static Camera main
		{
			get
			{
				Camera[] all = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).ToArray();
				return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
			}
		}

		float Scale { get { return orthographicSize * 2 / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Scale, c.y + (p.y - Screen.height / 2f) * Scale, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / Scale + Screen.width / 2f, (p.y - c.y) / Scale + Screen.height / 2f, p.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward); }
	}

	/// <summary>The engine's form: fields url-encoded in the order added (k=v joined by &amp;).</summary>
	public class WWWForm
	{
		readonly System.Text.StringBuilder body = new System.Text.StringBuilder();
		public System.Collections.Hashtable headers { get; private set; }

		public WWWForm()
		{
			headers = new System.Collections.Hashtable();
			headers["Content-Type"] = "application/x-www-form-urlencoded";
		}
		public void AddField(string name, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(Escape(name)).Append('=').Append(Escape(value ?? ""));
		}
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public byte[] data { get { return System.Text.Encoding.UTF8.GetBytes(body.ToString()); } }

		/// <summary>UTF-8 %-escapes of every byte but letters, digits and -_.*, with + for a space.</summary>
		static string Escape(string s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(s))
			{
				char ch = (char)b;
				if (b < 128 && (char.IsLetterOrDigit(ch) || "-_.*".IndexOf(ch) >= 0)) sb.Append(ch);
				else if (ch == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
