/*
 * Checks whether a rune combination can go ahead. InitRuneCombination stores the source list and
 * combine info only when the list size matches the number of card slots. CombineRunes then checks
 * the player's gold against the forge's current combine cost. It also checks each rune source
 * against the raw runes held in inventory, and it shows an error dialog and returns false on the
 * first shortfall. Nothing is spent here, so true only means every check passed.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Items;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Types = FensaRo.Garrison.Utils.MySqlSerialization.ItemType;

namespace FensaRo.Garrison.World
{
    public class RuneCombineUI : MonoBehaviour
    {
        #region UI Fields
        [Header("UI Fields")]
        public RuneItemCard[] AllCards;

        /// <summary>
        /// Set only by a successful InitRuneCombination, and CombineRunes iterates it, so that call
        /// must come first.
        /// </summary>
        private List<CombineData> _SourceItems;
        private CombineInfo _MyCombineInfo;
        #endregion

        #region public methods
        public void InitRuneCombination(List<CombineData> sourceItems, ItemInfo resultItem, SpritesReference runSprites, CombineInfo info)
        {
            // On a mismatch, the source list and combine info from any earlier call are kept
            // unchanged.
            if(sourceItems.Count != AllCards.Length)
            {
                Debug.LogError("Rune combination number does not match with " + name);
                return;
            }

            _SourceItems = sourceItems;
            _MyCombineInfo = info;

            for(int i = 0; i < sourceItems.Count; i++)
            {
            }
        }

        public bool CombineRunes()
        {
            // The cost comes from the forge controller, which recomputes it in SetCombineCost each
            // time a raw rune is selected.
            if(GarrisonSingleton<ProfileManager>.Instance.Info.data.gold < WorldManager.Instance._UI._TavernView.RuneViewController.RuneForgeController._combineRunesGoldCost)
            {
                var title = LOC.TXT("__ERROR");
                var message = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.GOLD)));
                var icon = UIMessageView.IconType.Error;
                var noAction = new List<UnityAction>();
                noAction.Add(() => { });
                UIMessageView.Show(title, message, icon, false, noAction);
                return false;
            }

            foreach(var source in _SourceItems)
            {
                // Sources of any other item type are not checked against inventory.
                if(source.info.itemType != Types.Runes)
                {
                    continue;
                }

                var runeInfo = GarrisonSingleton<RunesManager>.Instance.GetRuneInfoByItemId(source.info.element.itemid);
                var rawRunes = GarrisonSingleton<InventoryManager>.Instance.GetRawRunesByRuneIDAndRarity(runeInfo.element.runeid, source.level);

                // Example: a source needing 3 runes of its level fails when only 2 matching raw
                // runes are held.
                if(rawRunes.rawRunes.Count < source.quantity)
                {
                    var title = LOC.TXT("__ERROR");
                    var message = string.Format(LOC.TXT("__RUNENOTENOUGH"));
                    var icon = UIMessageView.IconType.Error;
                    var noAction = new List<UnityAction>();
                    noAction.Add(() => { });
                    UIMessageView.Show(title, message, icon, false, noAction);
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
