// Powering up units with GP (PowerUpManager, ScrollUnitListManager, PowerUsing).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void PowerUp(Scene s)
		{
			GameObject root = s.Root("PowerUp");
			root.AddComponent<PowerUpManager>();
			ScrollUnitListManager list = Scene.Child<ScrollUnitListManager>(root, "ScrollUnitList");
			// The centred card is the one whose world x lies in 354..646: the list stands in the middle.
			list.uiItemScrollList_ = Scene.Child<UIScrollList>(list.gameObject, "uiItemScrollList_", new Vector3(480, -300, 0));
			list.ItemContainer_ = s.Prefab<UIListItemContainer>("ItemContainer_").gameObject;
			list.PowerUsing = PowerUsingPrefab(s);
			s.PrefabFields("UnitBase_", "UnitChara_", "UnitCharaGray_", "UnitIconAttack_", "UnitIconAttackSmall_", "UnitLv_",
				"UnitLevelNum_", "UnitLevelMax_", "UnitNameBallon_", "UnitNumberBase_", "UnitGp_", "UnitNumDot_", "UnitNumCurrent_", "UnitText", "UText");
		}

		/// <summary>The power-up / exchange dialog. Destroying ParticularsObject closes the whole
		/// window; the buttons it shows or hides as a group sit under Button and BtnExchange.</summary>
		static PowerUsing PowerUsingPrefab(Scene s)
		{
			PowerUsing dialog = s.Prefab<PowerUsing>("PowerUsing");
			dialog.ParticularsObject = dialog.gameObject;
			dialog.Button = Scene.Child(dialog.gameObject, "Button");
			dialog.BtnPowerUp = Scene.Child<UIButton>(dialog.Button, "BtnPowerUp");
			dialog.BtnNo = Scene.Child<UIButton>(dialog.Button, "BtnNo");
			dialog.BtnExchange = Scene.Child(dialog.gameObject, "BtnExchange");
			dialog.BtnYes = Scene.Child<UIButton>(dialog.BtnExchange, "BtnYes");
			dialog.BtnExchangeNo = Scene.Child<UIButton>(dialog.BtnExchange, "BtnExchangeNo");
			s.PrefabFields("UnitCharaLine_");
			return dialog;
		}
	}
}
