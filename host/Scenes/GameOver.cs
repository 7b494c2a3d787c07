// The game-over sequence, loaded additively over TD (GameOverManager).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void GameOver(Scene s)
		{
			s.Root("GameOver");
		}
	}
}
