// The battle (TDManager, TDUIManager, MapManager, CharaManager, DrawMap, EffectManager).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void TD(Scene s)
		{
			s.Root("TD");
		}
	}
}
