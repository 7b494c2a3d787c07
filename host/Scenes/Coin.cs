// The coin shop (CoinManager over PaymentManager): a back button, the coin balance and the pack
// button template, copied once per pack under Parent_.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Coin(Scene s)
		{
			GameObject root = s.Root("Coin");
			CoinManager shop = root.AddComponent<CoinManager>();
			shop.BtnBack = Scene.Child<UIButton>(root, "BtnBack", new Vector3(80, -60, 0));
			shop.Parent_ = Scene.Child(root, "Packs", new Vector3(480, -200, 0));
			s.PrefabFields("packButton");
		}
	}
}
