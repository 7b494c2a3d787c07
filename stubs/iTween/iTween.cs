// Stand-in for the iTween animation library's iTween.MoveTo(GameObject, Hashtable), as the game
// calls it (a tutorial hand's bob). The move is done by a small component added to the object,
// which runs it in Update over game time: keys "x", "y", "z" (world position; axes left out keep
// theirs), "time" (seconds, default 1), "delay" (seconds), "loopType" ("none", "loop",
// "pingPong"); keys are read case-insensitively. Only linear easing is done, whatever "easeType" says.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Loop { None, Loop, PingPong }

	Vector3 from, to;
	bool fromTaken;
	float time = 1, delay, elapsed;
	Loop loop;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		Vector3 p = target.transform.position;
		tween.to = new Vector3(Float(args, "x", p.x), Float(args, "y", p.y), Float(args, "z", p.z));
		tween.time = Float(args, "time", 1);
		tween.delay = Float(args, "delay", 0);
		string loop = Text(args, "loopType");
		tween.loop = string.Equals(loop, "pingPong", StringComparison.OrdinalIgnoreCase) ? Loop.PingPong
			: string.Equals(loop, "loop", StringComparison.OrdinalIgnoreCase) ? Loop.Loop : Loop.None;
	}

	static object Find(Hashtable args, string key)
	{
		foreach (DictionaryEntry e in args)
			if (string.Equals(e.Key.ToString(), key, StringComparison.OrdinalIgnoreCase)) return e.Value;
		return null;
	}
	static float Float(Hashtable args, string key, float otherwise)
	{
		object v = Find(args, key);
		return v == null ? otherwise : Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
	}
	static string Text(Hashtable args, string key) { object v = Find(args, key); return v == null ? null : v.ToString(); }

	void Update()
	{
		if (delay > 0) { delay -= Time.deltaTime; return; }
		if (!fromTaken) { from = transform.position; fromTaken = true; }
		elapsed += Time.deltaTime;
		float t = time <= 0 ? 1 : elapsed / time;
		if (loop == Loop.None && t >= 1)
		{
			transform.position = to;
			Destroy(this);
			return;
		}
		if (loop == Loop.Loop) t %= 1;
		else if (loop == Loop.PingPong) { t %= 2; if (t > 1) t = 2 - t; }
		transform.position = Vector3.Lerp(from, to, t);
	}
}
