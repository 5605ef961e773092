/*
 * Builds and updates the tavern skill list for one troop. UpdateTroopInfo replaces the old entries
 * with one SingleTavernSkill per level-1 skill of the troop's item, leaving out standard skills
 * and skills with no item. An entry is marked unlocked when the troop already has that skill.
 * UnlockUpgradeSkillRequest checks each cost, sends a store action and blocks the screen. The
 * response handlers then look up the entry in _TavernSkills by skill id and re-initialize it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using FensaRo.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.World
{
	public class TavernSkillsViewUI : TavernPanel 
	{
		[Header("Skill Info elements")]
		public SingleTavernSkill SkillInfoPrefab;
		public Transform SkillInfoParent;

		/// <summary>
		/// Holds the entries created by the last UpdateTroopInfo. The response handlers and
		/// ClosePanel work only on this list.
		/// </summary>
		private List<SingleTavernSkill> _TavernSkills = new List<SingleTavernSkill>();

		public override void UpdateTroopInfo ( TroopItem troopItem = null, bool isEnabled = true )
		{
			base.UpdateTroopInfo( troopItem, isEnabled );
			// A null argument reuses the stored troop. If no troop is stored either, the method
			// logs an error and returns without clearing anything.
			if ( troopItem == null )
			{
				if( this.m_troopItem == null )
				{
					Debug.LogError("Update Skills has no troop!");
					return;
				}
			}
			else
			{
				this.m_troopItem = troopItem;
			}

			// The list is cleared together with the child objects, so later lookups cannot find
			// entries left from the previous troop.
			this._TavernSkills.Clear();
			//Clear Skill in Skill Info
			foreach( Transform trans in this.SkillInfoParent )
			{
				Destroy(trans.gameObject);
			}

			List<SkillInfo> otherSkills = new List<SkillInfo>();
			// When isEnabled is false, otherSkills stays empty, so every entry below is marked
			// locked.
			if( isEnabled )
			{
				foreach( SkillInfo skill in this.m_troopItem.skills )
				{
					otherSkills.Add( skill );
				}

				// Uses the same filter as mySkills below, so the skill ids of the two lists can
				// match.
				otherSkills.RemoveAll(x => GarrisonSingleton<ItemManager>.Instance.GetItemBySkillID(x.element.skill_id) == null || SkillManager.IsStandardSkill(x.element.skill_id));
			}

			//Level 1 skills of this troop, without standard skills
			List<SkillInfo> mySkills = GarrisonSingleton<SkillManager>.Instance.GetSkillsByItemID(this.m_troopItem.ItemId, 1);
			mySkills.RemoveAll(x => GarrisonSingleton<ItemManager>.Instance.GetItemBySkillID(x.element.skill_id) == null || SkillManager.IsStandardSkill(x.element.skill_id));

			
			for(int i = 0; i < mySkills.Count; i++)
			{
				SingleTavernSkill tavernSkill = (SingleTavernSkill)GameObject.Instantiate(SkillInfoPrefab);
				if (tavernSkill)
				{
					// If the troop has this skill, its own SkillInfo replaces the level-1 one.
					// Otherwise the level-1 SkillInfo is used and the entry is marked locked.
					SkillInfo skillInfo = otherSkills.Find(x => x.element.skill_id == mySkills[i].element.skill_id);
					bool unlocked = skillInfo != null ? true : false;
					if( !unlocked )
					{
						skillInfo = mySkills[i];
					}
					tavernSkill.InitSkillInfo(skillInfo, 
						unlocked, 
						isEnabled,
						this);
					tavernSkill.transform.SetParent(this.SkillInfoParent, false);

					this._TavernSkills.Add( tavernSkill );
				}
			}
			


		}


		public void GetSkillTextureForSkillInfo(SkillInfo skillInfo, RawImage image)
		{
			Texture skillTextureToReturn = null;
			string skill_icon = skillInfo.element.skill_icon;
            skill_icon = skill_icon.Replace("\\", "/");
			// Backslashes become slashes first, so both separators count. Only the text after the
			// last slash is kept, with a t_ prefix. For example, "a\b" becomes "t_b". A name with
			// no slash is kept whole, because LastIndexOf returns -1.
			skill_icon = "t_" + skill_icon.Substring(skill_icon.LastIndexOf("/") + 1);
			// The texture is assigned inside the callback, after loading finishes. If the load
			// fails, the image keeps its current texture.
			UnitySingleton<AssetsMgr>.Instance.LoadAsset<Texture>(skill_icon, (t, result) =>
			{
				if (result)
				{
					skillTextureToReturn = t as Texture;
					image.texture = skillTextureToReturn;
				}
			}, this);
		}

        #region upgrade skill / add new skill
		public void UnlockUpgradeSkillRequest(StoreItemInfo skillStoreItemInfo)
        {
            // first check if currency is enough
            foreach( CostData costData in skillStoreItemInfo.cost )
			{
				// The first cost that cannot be paid shows an error and returns, so no request is
				// sent. Each cost entry is checked on its own.
				if (!GarrisonSingleton<ProfileManager>.Instance.EnoughCurrency(costData.currencyType, costData.quantity))
				{
					string title = LOC.TXT("__ERROR");
					string content = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(costData.currencyType)));
					UIMessageView.IconType iconType = UIMessageView.IconType.Error;
					List<UnityAction> events = new List<UnityAction>() { () => { return; } };
					UIMessageView.Show(title, content, iconType, false, events);
					return;
				}	
			}

			NMOperation.StoreAction sendData = NMServerCommand<NMOperation.StoreAction.EventRequest, NMOperation.StoreAction.EventResponse>.CreateCommand<NMOperation.StoreAction>();
            sendData.Request.StoreActionID = skillStoreItemInfo.element.storeid;
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(sendData, false);

			Debug.Log ("Unlock/Upgrading skill with storeID :" + skillStoreItemInfo.element.storeid);

			UIMessageView.ToggleBlockScreen (true);
        }

        public void UnlockSkillResponse(int skillItemID)
        {
			SkillInfo targetSkill = GarrisonSingleton<SkillManager>.Instance.GetSkillBySkillItemID(skillItemID);
			// An unknown skill item id returns without any message.
			if( targetSkill == null ) 
			{
				return;
			}

			SingleTavernSkill singleTavernSkill = FindSingleTavernSkillFromSkillInfo(targetSkill);
			if( singleTavernSkill != null )
			{
				singleTavernSkill.UnlockSkillUI();
				// Re-initializes the entry as unlocked and enabled, with the SkillInfo now found
				// for the troop.
				singleTavernSkill.InitSkillInfo(targetSkill, true, true, this);
			}

			string content = string.Format (LOC.TXT ("__BUYSUCCEED") + "{0} {1}", LOC.TXT ("__SKILLS"), LOC.TXT ("__UNLOCK"));

			string title = LOC.TXT("__INFO");
			string msg = content;
			UIMessageView.IconType iconType = UIMessageView.IconType.Info;
			List<UnityAction> events = new List<UnityAction>() { () => { return; } };
			UIMessageView.Show(title, msg, iconType, false, events);
			
		}

        public void UpgradeSkillResponse(int skillItemID)
        {
			SkillInfo targetSkill = GarrisonSingleton<SkillManager>.Instance.GetSkillBySkillItemID(skillItemID);
			if( targetSkill == null ) 
			{
				Debug.LogError("No Target Skill found after Skill Update");
				return;
			}

			SingleTavernSkill singleTavernSkill = FindSingleTavernSkillFromSkillInfo(targetSkill);
			if( singleTavernSkill != null )
			{
				singleTavernSkill.InitSkillInfo(targetSkill, true, true, this);
			}
			else
			{
				Debug.LogError("No TavernSkill found after Skill Update");
			}


			string content = string.Format (LOC.TXT ("__BUYSUCCEED") + "{0} {1}", LOC.TXT ("__SKILLS"), LOC.TXT ("__UPGRADE"));

			string title = LOC.TXT("__INFO");
			string msg = content;
			UIMessageView.IconType iconType = UIMessageView.IconType.Info;
			List<UnityAction> events = new List<UnityAction>() { () => { return; } };
			UIMessageView.Show(title, msg, iconType, false, events);

		}

		/// <summary>
		/// Matches on skill id, so an entry is found whether it holds the level-1 SkillInfo or the
		/// owned one. Returns null if there is no match.
		/// </summary>
		private SingleTavernSkill FindSingleTavernSkillFromSkillInfo( SkillInfo targetSkill )
		{
			return this._TavernSkills.Find(x => x.MySkill.element.skill_id == targetSkill.element.skill_id);
		}

		public void RefreshAllSkillUI()
		{
			foreach( SingleTavernSkill singleTavernSkill in this._TavernSkills )
			{
				singleTavernSkill.RefreshUI();
			}
		}

        #endregion

		/// <summary>
		/// Closing the panel cancels any confirmation still pending on each entry.
		/// </summary>
		public override void ClosePanel()
		{
			foreach( SingleTavernSkill singleTavernSkill in this._TavernSkills )
			{
				singleTavernSkill.CancelConfirm();
			}
		}
    }
}
