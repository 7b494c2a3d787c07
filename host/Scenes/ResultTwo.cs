// The stage-clear result, loaded additively over TD (ResultTwoManager). TDManager finds its
// controller by the name "ResultController".
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void ResultTwo(Scene s)
		{
			GameObject root = s.Root("ResultTwo");
			ResultTwoManager result = Scene.Child<ResultTwoManager>(root, "ResultController");
			// Stars: one, plus one for each threshold below the life left (life 2..3: two, 4 and up: three).
			result.referenceCounts = new int[] { 1, 3 };
			result.stars = new GameObject[3];
			// The perfect-ticket popup, with its text and close button.
			result.perfect = Scene.Child(result.gameObject, "perfect");
			result.ticketText = Scene.Child<SpriteText>(result.perfect, "ticketText");
			result.btnClose = Scene.Child<UIButton>(result.perfect, "btnClose");
		}
	}
}
