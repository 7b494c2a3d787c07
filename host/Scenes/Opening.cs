// The opening scene the option popup loads. No opening controller is in the code: the game's
// opening screen, the title (TopTwoManager), plays it, and its start button goes on to the map.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Opening(Scene s)
		{
			TopTwo(s);
		}
	}
}
