// The coin shop (CoinManager over PaymentManager).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Coin(Scene s)
		{
			s.Root("Coin");
		}
	}
}
