/*
 * Loads combine recipes from a data file and answers lookups by id, type, result item and source
 * item. Load turns each row into a CombineInfo and resolves the result item and up to four source
 * items through ItemManager, so ItemManager must already hold the item table. Recipes whose result
 * item is missing are still kept with a null targetItem, and the result-item queries skip them.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;

namespace FensaRo.Garrison.Manager
{
    public class CombineManager : GarrisonSingleton<CombineManager>
    {
        /// <summary>
        /// Recipes in file order, so single-result queries return the first match in this order.
        /// </summary>
        private List<CombineInfo> m_combine;

        public CombineManager()
        {
            m_combine = new List<CombineInfo>();
        }

        /// <summary>
        /// Factory method creates a new CombineManager and loads all necessary data
        /// </summary>
        /// <returns>Returns the new instance of CombineManager or NULL if Initialization was not successful</returns>
        public static CombineManager Create(string path)
        {
            // Assigned before Load and reset to null on failure, so a failed load leaves no
            // singleton.
            _this = new CombineManager();
            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize CombineManager");
                _this = null;
                return null;
            }
            return _this;
        }

        /// <summary>
        /// Loads a Json Array in Squip format containing all the combine data
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>true if json file was loaded successfully, false otherwise</returns>
        private bool Load(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }
            try
            {
                // Encrypted data is read as bytes and decompressed; otherwise the file is read as
                // text.
                var data = GameSettings.Instance.UseEncryption ? 
                    NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
                
                var json = JsonHelper.FromJson<Info_CombineElement>(data);

                foreach (Info_CombineElement combine in json)
                {
                    // combinetype is cast straight to the enum, so a number with no named member
                    // stays that number and matches only queries for it.
                    var combineInfo = new CombineInfo { element = combine, combineType = (CombineType)combine.combinetype };
                    combineInfo.targetItem = ItemManager.Instance.GetItemById(combine.res);
                    if(combineInfo.targetItem == null)
                    {
                        // A missing result item is only a warning, and the recipe is still added.
                        Debug.LogWarning("Combine Result ItemId: " + combine.res + " not found in ItemManager (info_itemtable.json)!");
                    }
                    PopulateSourceItems(combineInfo, combine);

                    m_combine.Add(combineInfo);
                }
            }
            catch (System.Exception e)
            {
                // Rows added before an exception remain in m_combine even though the load reports
                // failure.
                Debug.LogError("Failed to load info_combine.json: " + e.Message);
                return false;
            }
            return true;
        }

        private void PopulateSourceItems(CombineInfo combineInfo, Info_CombineElement combine)
        {
            combineInfo.sourceItems = new List<CombineData>();
            // Walks the four numbered source field groups in order 1 to 4, so the list keeps that
            // slot order.
            for (int i = 1; i <= 4; i++)
            {
                int sourceId = 0, sourceLvl = 0, sourceQty = 0;
                switch (i)
                {
                    case 1:
                        sourceId = combine.src1;
                        sourceLvl = combine.src1lvl;
                        sourceQty = combine.src1q;
                        break;
                    case 2:
                        sourceId = combine.src2;
                        sourceLvl = combine.src2lvl;
                        sourceQty = combine.src2q;
                        break;
                    case 3:
                        sourceId = combine.src3;
                        sourceLvl = combine.src3lvl;
                        sourceQty = combine.src3q;
                        break;
                    case 4:
                        sourceId = combine.src4;
                        sourceLvl = combine.src4lvl;
                        sourceQty = combine.src4q;
                        break;
                    default:
                        break;
                }

                // A slot is used only when both id and quantity are non-zero: src2 = 0 or src2q =
                // 0 skips slot 2, so a recipe has zero to four sources.
                if(sourceId != 0 && sourceQty != 0)
                {
                    var itemInfo = ItemManager.Instance.GetItemById(sourceId);
                    // Unknown source items are logged and dropped, so the source list can be
                    // shorter than the data row.
                    if (itemInfo == null)
                    {
                        Debug.LogWarning("Combine Source ItemId: " + sourceId + " not found in ItemManager (info_itemtable.json)!");
                    }
                    else
                    {
                        var combineData = new CombineData { info = itemInfo, level = sourceLvl, quantity = sourceQty };
                        combineInfo.sourceItems.Add(combineData);
                    }
                }
            }
        }

        public CombineInfo GetCombineById(int id)
        {
            return m_combine.Find(o => o.element.combineid == id);
        }

        public List<CombineInfo> GetCombinesByType(CombineType type)
        {
            return m_combine.FindAll(o => o.combineType == type);
        }

        public List<CombineInfo> GetCombinesForTargetItem(int targetItemId)
        {
            // Recipes with a null targetItem never match.
            return m_combine.FindAll(o => o.targetItem != null && o.targetItem.element.itemid == targetItemId);
        }

        public List<CombineInfo> GetCombinesForSourceItem(int sourceItemId)
        {
            // PopulateSourceItems gives every loaded recipe a list, so recipes without valid
            // sources simply never match.
            return m_combine.FindAll(o => o.sourceItems.Exists(i => i.info.element.itemid == sourceItemId));
        }

        public CombineInfo GetCombineForTargetTroopLevel(int targetItemId, int level)
        {           
            // Needs both the result item and the recipe's lvl to match, and the first such recipe
            // wins.
            return m_combine.Find(o => o.targetItem != null && o.targetItem.element.itemid == targetItemId && o.element.lvl == level);
        }

        public CombineInfo GetCombineForSourceRuneRarity(int sourceItemId, int rarity)
        {
            // Here rarity is compared with a source slot's level, not with the recipe's lvl.
            return m_combine.Find(o => o.sourceItems.Exists(i => i.info.element.itemid == sourceItemId && i.level == rarity));
        }

        public CombineInfo GetCombineForResultRuneRarity(int resultItemId, int rarity)
        {
            // Same match as GetCombineForTargetTroopLevel, with rarity compared to the recipe's
            // lvl.
            return m_combine.Find(o => o.targetItem != null && o.targetItem.element.itemid == resultItemId && o.element.lvl == rarity);
        }
    }
}
