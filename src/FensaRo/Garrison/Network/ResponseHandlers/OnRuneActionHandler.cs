/*
 * Applies a rune-action reply from the server, first to the local inventory and then to the tavern
 * rune views. A nonzero return code only logs an error. Each part of the reply is checked on its
 * own, so one reply can carry several results, and any that are present are applied in the fixed
 * order below. In every part, the inventory manager is updated before the matching view callback,
 * so each view reads state that already includes the reply.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Data.Runes;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    class OnRuneActionHandler
    {
        public static void HandleEvent(FensaRo.Garrison.LanvoFen.NMOperation.RuneAction evt)
        {
            if (evt.ReturnCode == 0)
            {
                // Equip is read as an object array of at least three entries: [0] and [1] are ints
                // and [2] is a long. The inventory call takes them in reverse order (2, 1, 0),
                // while the view call takes them in order (0, 1, 2).
                if (evt.Response.Equip != null && ((object[])evt.Response.Equip).Length>0)
                {
                    GarrisonSingleton<InventoryManager>.Instance.EquipRuneOnTroop((long) ((object[])evt.Response.Equip)[2], (int) ((object[]) evt.Response.Equip)[1], (int) ((object[]) evt.Response.Equip)[0] );
					WorldManager.Instance._UI._TavernView.m_runesView.EquipOrReplaceRuneResponse((int) ((object[])evt.Response.Equip)[0], (int) ((object[])evt.Response.Equip)[1], (long) ((object[])evt.Response.Equip)[2]);                  
                }
                // Unequip is a typed array. As with Equip, the inventory call gets [1] then [0],
                // and the view gets [0] then [1].
                if(evt.Response.Unequip != null && evt.Response.Unequip.Length > 0)
				{
					GarrisonSingleton<InventoryManager>.Instance.RemoveRuneOnTroop(evt.Response.Unequip[1], evt.Response.Unequip[0]);
					WorldManager.Instance._UI._TavernView.m_runesView.RemoveRuneResponse(evt.Response.Unequip[0], evt.Response.Unequip[1]);
				}
                if (evt.Response.Exist((byte)RuneConst.ResponseKey.idenitified_runes)){
                    var runes = evt.Response.GetIditfiedRunes();
                    Rune rune;
                    // Each entry is a byte-keyed dictionary that becomes one Rune in the
                    // inventory. FinishIdentifyRune runs once after the loop, even when the list
                    // is empty.
                    for (int i = 0; i < runes.Count;++i){
                        rune = new Rune(runes[i] as Dictionary<byte, object>);
                        GarrisonSingleton<InventoryManager>.Instance.IdentifyRawRune(rune );
                    }
                    WorldManager.Instance._UI._TavernView.RuneViewController.FinishIdentifyRune();
                }

                if (evt.Response.Exist((byte)RuneConst.ResponseKey.combined_raw_run))
                {
                    var rawRune = evt.Response.GetCombinedRawRunes();
                    RawRunesContainer rrc;
                    // Each entry is a byte-keyed dictionary that builds one RawRunesContainer.
                    // FinishCombineRune is called once, after all entries are applied.
                    for (int i = 0; i < rawRune.Count; ++i)
                    {
                        rrc = new RawRunesContainer(rawRune[i] as Dictionary<byte, object>);
                        GarrisonSingleton<InventoryManager>.Instance.CombineRawRune(rrc );
                    }
                    WorldManager.Instance._UI._TavernView.RuneViewController.FinishCombineRune();
                }

                if (evt.Response.Upgrade != null){
                    // The upgraded rune carries its own UniqueID, which serves both as the
                    // inventory key and as the view's identifier.
                    GarrisonSingleton<InventoryManager>.Instance.UpdateRune(evt.Response.Upgrade.UniqueID, evt.Response.Upgrade);
                    WorldManager.Instance._UI._TavernView.m_runesView.UpgradeRuneResponse(evt.Response.Upgrade.UniqueID);                  
                }
                // The property must be non-null and its response key must be present. Rune-word
                // equip and rune-word upgrade both refresh through EquipRuneWordResponse for the
                // same EquipSetOwner.
                if(evt.Response.EquipSet != null && evt.Response.Exist((byte)RuneConst.ResponseKey.equip_runeword) )
                {
                    GarrisonSingleton<InventoryManager>.Instance.EquipRuneWordOnTroop(evt.Response.EquipSet, evt.Response.EquipSetOwner);
					WorldManager.Instance._UI._TavernView.m_runesView.EquipRuneWordResponse(evt.Response.EquipSetOwner);
                }
                if(evt.Response.UpgradeRuneword != null && evt.Response.Exist((byte)RuneConst.ResponseKey.upgrade_runeword) )
				{
					GarrisonSingleton<InventoryManager>.Instance.UpgradeRuneWordOnTroop(evt.Response.UpgradeRuneword, evt.Response.EquipSetOwner);
					WorldManager.Instance._UI._TavernView.m_runesView.EquipRuneWordResponse(evt.Response.EquipSetOwner);
				}

                if (evt.Response.SellRawRune != null && evt.Response.Exist((byte)RuneConst.ResponseKey.sell_raw_runes))
                {
                    // Only entries [1] and [2] of SellRawRune are used here; [0] is not read.
                    GarrisonSingleton<InventoryManager>.Instance.RemoveRawRunes(evt.Response.SellRawRune[1], evt.Response.SellRawRune[2]);
                    WorldManager.Instance._UI._TavernView.RuneViewController.FinishSellRawRune();
                }
                // Unlike the sections above, only the key's presence is checked here; SellRune is
                // passed on without a null test.
                if (evt.Response.Exist((byte)RuneConst.ResponseKey.sell_runeword))
                {
                    GarrisonSingleton<InventoryManager>.Instance.RemoveRune(evt.Response.SellRune);
                    WorldManager.Instance._UI._TavernView.RuneViewController.FinishSellRune();
                }

            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed RuneAction: {0}", evt.ReturnCode);
            }
            
        }
    }
}
