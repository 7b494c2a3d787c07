// The tutorial scene the option popup loads: the battle of the selected stage, built as the TD
// scene is (its controllers, with the stage's TutorialManagerTwo), whose retry stays in this scene.
// UnitMenuManager keeps the sell button off when this scene is the loaded one.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Tutorial(Scene s)
		{
			TD(s);
			foreach (GameObject go in Engine.Objects)
			{
				TDUIManager ui = go.GetComponent<TDUIManager>();
				if (ui != null) ui.retrySceneName = "Tutorial";
			}
		}
	}
}
