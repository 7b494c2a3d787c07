// The game-over sequence, loaded additively over TD (GameOverManager). TDManager finds its
// controller by the name "GameOverController".
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void GameOver(Scene s)
		{
			GameObject root = s.Root("GameOver");
			Scene.Child<GameOverManager>(root, "GameOverController");
		}
	}
}
