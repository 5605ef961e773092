/*
 * Finishes a combine request on the client once the server replies. The screen block is lifted
 * first, whatever the return code, so a failed or unknown combine does not leave the UI blocked.
 * On success the combine is looked up by ID. Only the fragments kind changes local state, in this
 * order: play the upgrade sound, raise the target troop's level in the inventory, check its skills
 * for unlocking, then refresh the tavern stats view with the troop found for the new level.
 */
using UnityEngine;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.World;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
	public class OnCombineActionHandler
	{
		public OnCombineActionHandler()
		{
		}

		public static void HandleEvent ( NMOperation.CombineAction evt )
		{
			UIMessageView.ToggleBlockScreen(false);
			if (evt.ReturnCode == 0)
			{
				CombineInfo combine = CombineManager.Instance.GetCombineById(evt.Response.CombineID);
				if(combine == null)
				{
					Debug.LogError("Can not find this combine!");
					return ;
				}
				
				switch (combine.combineType)
				{
				case CombineType.RuneCombine: //Promotion combination
					//Temporarily do not need to deal with this kind of combination
					break;
				case CombineType.SouldstoneCombine: //Special combination 
					//Temporarily do not need to deal with this kind of combination
					break;
				case CombineType.FragmentsCombine: //Merger combination
					UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_UPGRADE_ITEM);
					// combine.element.lvl is taken as the new level, both for this inventory
					// update and for the troop lookup below.
					GarrisonSingleton<InventoryManager>.Instance.UpdateTroopLevel(combine.targetItem.element.itemid, combine.element.lvl);
					GarrisonSingleton<SkillManager>.Instance.CheckSkillsToUnlock(combine.targetItem.element.itemid);
					TroopInfo troop = GarrisonSingleton<TroopsManager>.Instance.GetTroopByItemIdAndLevel(combine.targetItem.element.itemid, combine.element.lvl);
					if(troop == null)
					{
						Debug.LogError("Troopinfo can not be found！");
						return ;
					}
					
					WorldManager.Instance._UI._TavernView.m_statsView.UpgradeHeroInfoView((int)troop.troopType, combine.element.lvl);
					break;
				default:
					break;
				}
			}
			else
			{
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to perform combine: {0}", evt.ReturnCode);
			}
		}
	}
}
