// Powering up units with GP (PowerUpManager, ScrollUnitListManager, PowerUsing).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void PowerUp(Scene s)
		{
			s.Root("PowerUp");
		}
	}
}
