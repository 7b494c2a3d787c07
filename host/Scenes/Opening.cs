// The opening scene the option popup loads.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Opening(Scene s)
		{
			s.Root("Opening");
		}
	}
}
