// Exchanging perfect tickets for units (Exchange, ExchangeScrollList, PowerUsing).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Exchange(Scene s)
		{
			GameObject root = s.Root("Exchange");
			root.AddComponent<global::Exchange>();
			ExchangeScrollList list = Scene.Child<ExchangeScrollList>(root, "ExchangeScrollList");
			// The centred card is the one whose world x lies in 354..643: the list stands in the middle.
			list.uiItemScrollList_ = Scene.Child<UIScrollList>(list.gameObject, "uiItemScrollList_", new Vector3(480, -300, 0));
			list.ItemContainer_ = s.Prefab<UIListItemContainer>("ItemContainer_").gameObject;
			list.PowerUsing = PowerUsingPrefab(s);
			s.PrefabFields("UnitNumCurrent_", "UnitNumDot_", "UnitBase_", "UnitChara_", "UnitCharaGray_", "UnitNameBallon_",
				"UnitTictketbase_", "UnitIconAttack_", "UnitIconAttackSmall_", "UnitLv_", "UnitLevelNum_", "UnitSoldout_", "UnitGp_", "UnitText", "UText");
		}
	}
}
