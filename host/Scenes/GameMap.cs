// The world map (GameMapManager) with its gifts, unlock notice, help, tutorials and options.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void GameMap(Scene s)
		{
			s.Root("GameMap");
		}
	}
}
