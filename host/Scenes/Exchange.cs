// Exchanging perfect tickets for units (Exchange, ExchangeScrollList, PowerUsing).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Exchange(Scene s)
		{
			s.Root("Exchange");
		}
	}
}
