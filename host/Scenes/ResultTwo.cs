// The stage-clear result, loaded additively over TD (ResultTwoManager).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void ResultTwo(Scene s)
		{
			s.Root("ResultTwo");
		}
	}
}
