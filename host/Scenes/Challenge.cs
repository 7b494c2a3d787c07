// The stage briefing (ChallengeManager) with its item window, and the unit deck window prefab.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Challenge(Scene s)
		{
			s.Root("Challenge");
		}

		/// <summary>The unit deck window (PopUpUnitManager); its prefabs are placeholders.</summary>
		static GameObject UnitWindow(GameObject prefabs)
		{
			GameObject window = Popup(prefabs, "_PopupUnitWindow");
			window.AddComponent<PopUpUnitManager>();
			return window;
		}
	}
}
