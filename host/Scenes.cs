// The scene table: for each scene name the game loads, the code that builds it (Scene.cs).
// Registered as the engine's scene loader by Session.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static readonly Dictionary<string, Action<Scene>> table = new Dictionary<string, Action<Scene>>
		{
			{ "Boot", Boot },
			{ "TopTwo", TopTwo },
			{ "GameMap", GameMap },
			{ "Challenge", Challenge },
			{ "TD", TD },
			{ "ResultTwo", ResultTwo },
			{ "GameOver", GameOver },
			{ "PowerUp", PowerUp },
			{ "Exchange", Exchange },
			{ "Coin", Coin },
			{ "Tutorial", Tutorial },
			{ "Opening", Opening },
		};

		public static void Load(string name)
		{
			Action<Scene> build;
			if (!table.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' is not in the scene table");
				return;
			}
			Scene scene = new Scene(name);
			build(scene);
			scene.Finish();
		}
	}
}
