// The title: the game's TopTwoManager with its start button, and the scene's FacebookController
// that sends the sign-in answers to it.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void TopTwo(Scene s)
		{
			GameObject root = s.Root("TopTwo");
			TopTwoManager title = root.AddComponent<TopTwoManager>();
			title.btnStart = Scene.Child<UIButton>(root, "btnStart", new Vector3(480, -480, 0));
			title.facebookController = root.AddComponent<FacebookController>();
			title.facebookController._targetObject = root;
		}
	}
}
