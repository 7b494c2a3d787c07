// The host's typed commands, one per line: frames N, tap NAME, type NAME TEXT, touch X Y,
// drag X1 Y1 X2 Y2, pinch F, show, quit. Each prints what it did; the game's own log lines and
// show are the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
	public static class Commands
	{
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		public static void Run(Session session, TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#")) continue;
				output.WriteLine("> " + line.Trim());
				try
				{
					switch (w[0])
					{
						case "frames": session.Frames(int.Parse(w[1])); break;
						case "tap": output.WriteLine(session.Tap(w[1])); break;
						case "type": output.WriteLine(session.Type(w[1], string.Join(" ", w.Skip(2)))); break;
						case "touch": session.Touch(F(w[1]), F(w[2])); break;
						case "drag": session.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
						case "pinch": session.Pinch(F(w[1])); break;
						case "show": output.Write(Show()); break;
						case "quit": return;
						default: output.WriteLine("unknown command: " + w[0]); break;
					}
				}
				catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
				{
					output.WriteLine("bad arguments: " + line.Trim());
				}
			}
		}

		/// <summary>The screen: every active object of the scenes that draws a sprite or a text, holds a
		/// control or a camera, with its text, animation, texture, camera position and whether it
		/// takes taps.</summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("== scene " + Application.loadedLevelName + (UIManager.instance.IsLocked ? " (input locked)" : ""));
			foreach (GameObject root in Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy))
				Show(root, root.name, sb);
			return sb.ToString();
		}

		/// <summary>The sprites an atlas draws, in drawing order, a run of one name as namexN; those
		/// the game parks off screen (x -1000, as the battle's unused HUD digits) left out.</summary>
		static string AtlasSprites(LHMeshMerge2D merger)
		{
			IEnumerable children = typeof(LHMeshMerge2D).GetProperty("_children", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(merger) as IEnumerable;
			if (children == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<LHMeshChild2D, int> run in Runs(children.Cast<LHMeshChild2D>().Where(c => c.position.x > -1000), c => c.spriteName))
				sb.Append(" " + run.Key.spriteName + (run.Value > 1 ? "x" + run.Value : ""));
			return sb.Length == 0 ? "" : " sprites:" + sb;
		}

		/// <summary>Runs of neighbours with the same key: the first of each run and its length.</summary>
		static IEnumerable<KeyValuePair<T, int>> Runs<T>(IEnumerable<T> items, Func<T, string> key)
		{
			T first = default(T);
			int run = 0;
			foreach (T item in items)
			{
				if (run > 0 && key(item) == key(first)) { run++; continue; }
				if (run > 0) yield return new KeyValuePair<T, int>(first, run);
				first = item;
				run = 1;
			}
			if (run > 0) yield return new KeyValuePair<T, int>(first, run);
		}

		/// <summary>An object the game hides by moving it to -1000 (x or z), as the map's and cards'
		/// unused sprites.</summary>
		static bool Parked(Transform t) { return t.localPosition.x == -1000 || t.localPosition.z == -1000; }

		/// <summary>An object and its shown children, a line each; a run of siblings that print the
		/// same single line is one line, the name as namexN.</summary>
		static void Show(GameObject go, string path, StringBuilder sb)
		{
			StringBuilder parts = new StringBuilder();
			bool drawn = false;
			foreach (Component c in go.GetComponents(typeof(Component)))
			{
				if (c is SpriteText && ((SpriteText)c).Text != "") parts.Append(" \"" + ((SpriteText)c).Text.Replace("\n", "\\n") + "\"");
				if (c is AutoSpriteControlBase && ((AutoSpriteControlBase)c).Text != "") parts.Append(" \"" + ((AutoSpriteControlBase)c).Text + "\"");
				if (c is SpriteBase && ((SpriteBase)c).CurrentAnim != null) parts.Append(" anim=" + ((SpriteBase)c).CurrentAnim);
				if (c is SpriteRoot && ((SpriteRoot)c).texture != null && ((SpriteRoot)c).texture.name != "") parts.Append(" tex=" + ((SpriteRoot)c).texture.name);
				if (c is SpriteRoot) drawn = go.GetComponent<MeshRenderer>() == null || go.GetComponent<MeshRenderer>().enabled;
				if (c is Camera) parts.Append(" camera at " + c.transform.position);
				if (c is LHMeshMerge2D) parts.Append(AtlasSprites((LHMeshMerge2D)c));
				if (c is IUIObject && !(c is UIListItemContainer) && !(c is UIScrollList)) parts.Append(((IUIObject)c).controlIsEnabled ? " [tap]" : " [off]");
			}
			if (parts.Length > 0 || drawn) sb.AppendLine("  " + path + parts);
			IEnumerable<KeyValuePair<string, string>> children = go.transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy && !Parked(t)).Select(t =>
			{
				StringBuilder child = new StringBuilder();
				Show(t.gameObject, path + "/" + t.name, child);
				return new KeyValuePair<string, string>(path + "/" + t.name, child.ToString());
			});
			foreach (KeyValuePair<KeyValuePair<string, string>, int> run in Runs(children, c => c.Value))
			{
				string childPath = run.Key.Key, lines = run.Key.Value;
				if (run.Value > 1 && lines.Count(ch => ch == '\n') == 1) sb.Append("  " + childPath + "x" + run.Value + lines.Substring(2 + childPath.Length));
				else sb.Append(string.Concat(Enumerable.Repeat(lines, run.Value)));
			}
		}
	}
}
