// The tutorial scene the option popup loads.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Tutorial(Scene s)
		{
			s.Root("Tutorial");
		}
	}
}
