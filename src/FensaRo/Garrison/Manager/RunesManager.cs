/*
 * Loads rune data tables from JSON files into in-memory lists and answers lookup, formatting and
 * classification queries over them. Each file is decompressed first when
 * GameSettings.UseEncryption is on. Create makes the singleton and loads the upgrade table, whose
 * rows are joined to ItemManager items, so items must already be loaded. The rune word, word
 * attribute and attribute list tables load through separate public calls. Lookups use List.Find,
 * so duplicate keys resolve to the earliest row.
 */
using System.Collections.Generic;
using System.IO;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;
using UnityEngine;

namespace FensaRo.Garrison.Manager
{
  public class RunesManager : GarrisonSingleton<RunesManager>
  {
    /// <summary>
    /// Rows of the upgrade table, looked up by rune ID plus rarity, by rune ID alone, or by the
    /// joined item ID.
    /// </summary>
    private List<RuneUpgradeInfo> m_upgradeInfo = new List<RuneUpgradeInfo>();
    private List<RuneWordInfo> m_runeWordInfo = new List<RuneWordInfo>();
    private List<RuneWordAttrInfo> m_runeWordAttrInfo = new List<RuneWordAttrInfo>();
    /// <summary>
    /// Attribute list rows, keyed by attrlistid and grouped by attrtype; several methods read a
    /// field straight from the Find result.
    /// </summary>
    private List<Info_AttrList> m_runeAttrList = new List<Info_AttrList>();

    /// <summary>
    /// Rune type values counted as support. Groups overlap: type 6 is in all three arrays, type 4
    /// in support and defense, type 5 in support and offense, type 3 in defense and offense.
    /// </summary>
    public static readonly int[] SupportRuneTypeIDs = new int[] { 2, 4, 5, 6 };

    public static readonly int[] DefenseRuneTypeIDs = new int[] { 1, 3, 4, 6 };

    public static readonly int[] OffenseRuneTypeIDs = new int[] { 0, 3, 5, 6 };

    /// <summary>
    /// The shared instance is replaced before loading. On failure the method logs, clears _this and
    /// returns null, so callers must check the result.
    /// </summary>
    public static RunesManager Create(string path)
    {
      _this = new RunesManager();
      if (!_this.Load(path))
      {
        Debug.LogError("Failed to initialize RunesManager");
        _this = null;
      }

      return _this;
    }

    private bool Load(string path)
    {
      if (!File.Exists(path))
      {
        Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
        return false;
      }

      try
      {
        // With encryption on, the file holds compressed bytes that decompress to JSON text;
        // otherwise the text is read directly.
        string jsonPath = GameSettings.Instance.UseEncryption ? NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
        var jsonArray = JsonHelper.FromJson<Info_RuneUpgrade>(jsonPath);
        foreach (var e in jsonArray)
        {
          RuneUpgradeInfo info = new RuneUpgradeInfo();
          info.element = e;
          info.rarity = (RuneRarity)e.rarity;

          // A missing item only produces a warning. The row is still stored with a null info,
          // which GetRuneInfoByItemId skips and GetItemInfoByRuneId returns as null.
          info.info = GarrisonSingleton<ItemManager>.Instance.GetItemById(e.itemid);
          if (info.info == null)
            Debug.LogWarning("RuneUpgrade ItemId: " + e.itemid + " not found in ItemManager (info_itemtable.json)!");
          
          LoadUpgradeCost(info, e); 
          m_upgradeInfo.Add(info);
        }
      }
      catch (System.Exception e)
      {
        // Any exception fails the whole load, but rows added before it remain in the list.
        Debug.LogError("Failed to load info_runeupgrade.json: " + e.Message);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Follows the same read path as Load. Each word keeps its raw row plus parsed rune and word
    /// attribute ID lists; either list can be null if IDParser rejects it.
    /// </summary>
    public bool LoadRuneWord(string path)
    {
      if (!File.Exists(path))
      {
        Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
        return false;
      }

      try
      {
        string jsonPath = GameSettings.Instance.UseEncryption ? NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
        var jsonArray = JsonHelper.FromJson<Info_RuneWord>(jsonPath);
        foreach (var e in jsonArray)
        {
          RuneWordInfo info = new RuneWordInfo();
          info.runeWord = e;
          info.runeIDs = IDParser(e.runeids);
          info.runeWordAttrIDs = IDParser(e.wordattrids);
          m_runeWordInfo.Add(info);
        }
      }
      catch (System.Exception e)
      {
        Debug.LogError("Failed to load info_runeword.json: " + e.Message);
        return false;
      }

      return true;
    }

    public bool LoadRuneWordAttr(string path)
    {
      if (!File.Exists(path))
      {
        Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
        return false;
      }

      try
      {
        string jsonPath = GameSettings.Instance.UseEncryption ? NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
        var jsonArray = JsonHelper.FromJson<Info_RuneAttr>(jsonPath);
        foreach (var e in jsonArray)
        {
          RuneWordAttrInfo info = new RuneWordAttrInfo();
          info.runeWordAttr = e;
          m_runeWordAttrInfo.Add(info);
        }
      }
      catch (System.Exception e)
      {
        Debug.LogError("Failed to load info_runeWordAttr.json: " + e.Message);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Rows are stored as parsed, with no join to other tables.
    /// </summary>
    public bool LoadRuneAttrList(string path)
    {
      if (!File.Exists(path))
      {
        Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
        return false;
      }

      try
      {
        string jsonPath = GameSettings.Instance.UseEncryption ? NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
        var jsonArray = JsonHelper.FromJson<Info_AttrList>(jsonPath);
        foreach (var e in jsonArray)
        {
          m_runeAttrList.Add(e);
        }
      }
      catch (System.Exception e)
      {
        Debug.LogError("Failed to load info_AttrList.json: " + e.Message);
        return false;
      }

      return true;
    }

    // this is a parser that can convert either "xxx;xxx;xxx" or "xxx" into a list of int.
    private List<int> IDParser(string allIDsString)
    {
      // For example, "3;17;42" yields [3, 17, 42]. "3;;42", a trailing ';' or an empty string
      // produces an empty token that fails TryParse, so the result is null rather than a partial
      // list.
      string[] allIDs = allIDsString.Split(';');
      List<int> res = new List<int>();
      for (int i = 0; i < allIDs.Length; ++i)
      {
        int id = 0;
        if (!int.TryParse(allIDs[i], out id))
        {
          Debug.LogError("Can not parse the IDs!");
          return null;
        }
        res.Add(id);
      }
      return res;
    }

    private void LoadUpgradeCost(RuneUpgradeInfo runeUpgradeInfo, Info_RuneUpgrade runeUpgrade)
    {
      // Rows are upgrade levels 1 to 4 and columns are the two source fields of each level, so
      // cost[2,1] holds lv3src2.
      runeUpgradeInfo.cost = new int[4,2];
      runeUpgradeInfo.cost[0,0] = runeUpgrade.lv1src1;
      runeUpgradeInfo.cost[0,1] = runeUpgrade.lv1src2;
      runeUpgradeInfo.cost[1,0] = runeUpgrade.lv2src1;
      runeUpgradeInfo.cost[1,1] = runeUpgrade.lv2src2;
      runeUpgradeInfo.cost[2,0] = runeUpgrade.lv3src1;
      runeUpgradeInfo.cost[2,1] = runeUpgrade.lv3src2;
      runeUpgradeInfo.cost[3,0] = runeUpgrade.lv4src1;
      runeUpgradeInfo.cost[3,1] = runeUpgrade.lv4src2;
    }

    public RuneUpgradeInfo GetUpgradeInfoByIdAndRarity(int runeId, RuneRarity rarity)
    {
      return m_upgradeInfo.Find(o=>o.element.runeid == runeId && o.rarity == rarity);
    }

    public ItemInfo GetItemInfoByRuneId(int runeId)
    {
      // Rarity is ignored here, so the item comes from whichever row for this rune appears first.
      var info = m_upgradeInfo.Find(o=>o.element.runeid == runeId);
      return info == null ? null : info.info;
    }

    public RuneUpgradeInfo GetRuneInfoByItemId(int itemId)
    {
      return m_upgradeInfo.Find(o=>o.info != null && o.info.element.itemid == itemId);
    }

    /// <summary>
    /// Rarities 1 to 5 get fixed colors, given as 0–255 components divided by 255. Any other value
    /// falls back to white, the same as rarity 1.
    /// </summary>
    public Color GetColorByRuneRarity(int rarity)
    {
      switch (rarity)
      {
        case 1:
          return Color.white;
        case 2:
          return Color.green;
        case 3:
          return new Color(0,194f/255,1);
        case 4:
          return new Color(160f/255f,32f/255f,240f/255f);
        case 5:
          return new Color(1,165f/255,0);
        default:
          return Color.white;
      }
    }

    public List<RuneItem> GetUncollectedRunes()
    {
      List<RuneItem> collectedRunes = InventoryManager.Instance.GetAllRunes();
      List<RuneItem> res = new List<RuneItem>();
      var allRunes = ItemManager.Instance.GetItemsByType(ItemType.RUNE);
      foreach (var rune in allRunes)
      {
        // Collected state is matched by item ID only; an uncollected entry carries just its
        // ItemInfo, fetched again by ID.
        if (collectedRunes.Exists(o=>o.ItemId == rune.element.itemid))
        {
          continue;
        }
        RuneItem runeItem = new RuneItem();
        runeItem.itemInfo = ItemManager.Instance.GetItemById(rune.element.itemid);
        res.Add(runeItem);
      }

      return res;
    }

    public RuneAttrType GetAttrTypeByID(int id)
    {
      var attr = m_runeAttrList.Find(o=>id == o.attrlistid);
      return (RuneAttrType)attr.attrtype;
    }

    public int GetFirstAttrIDByType(RuneAttrType type)
    {
      // Returns the ID of the first attribute list row of this type, in file order.
      var id = m_runeAttrList.Find(o => (int)type == o.attrtype).attrlistid;
      return id;
    }

    public string GetAttrString(RuneAttribute attr)
    {
      // Joins the localized short name, found under the key attrname + "_SHORT", with the
      // formatted value.
      return GetAttrNameShort(attr.AttrID) + ": " + GetAttrValue(attr);
    }

    public string GetAttrNameShort(int attrid)
    {
      var attrName = m_runeAttrList.Find(o => attrid == o.attrlistid).attrname;
      return LOC.TXT(attrName + "_SHORT");
    }

    public string GetAttrValue(RuneAttribute attr)
    {
      // The attribute list ID is mapped to its attribute type first; the formatting below depends
      // on the type, not on the list ID.
      int attrAttrID = GetCombinedAttrID(attr.AttrID);
      return GetAttrValue(attrAttrID, attr.Value);
    }

    /// <summary>
    /// Formats a min~max range. Types 2, 4, 6, 8 and 10 show percent with one decimal, and types 5,
    /// 26, 27 and 33 with two. For example, type 5 with 0.0125 and 0.05 gives "+ 1.25%~5.00%". All
    /// other types floor both ends, so 3.7 and 9.2 give "+ 3~9".
    /// </summary>
    public string GetAttrValue(int wordAttrActualID, float minValue, float maxValue)
    {
      //If the attribute is percentage
      if ( wordAttrActualID == 2 || wordAttrActualID == 6 ||
       wordAttrActualID == 4 || wordAttrActualID == 10 ||
       wordAttrActualID == 8 )
      {
        return "+ " + (minValue * 100).ToString("F1") + "%" + "~" + (maxValue * 100).ToString("F1") + "%";
      }
      if(wordAttrActualID == 5 || wordAttrActualID == 33 || wordAttrActualID == 26 || wordAttrActualID == 27 )
      {
        return "+ " + (minValue * 100).ToString("F2") + "%" + "~" + (maxValue * 100).ToString("F2") + "%";
      }
      return "+ " + Mathf.FloorToInt(minValue) + "~" + Mathf.FloorToInt(maxValue);
    }

    public string GetAttrValue(int attrType, float value)
    {
      // Non-negative values get a '+' prefix; negative values keep their own minus sign.
      string heading = value >= 0 ? "+" : string.Empty;
      if (attrType == 2 ||
          attrType == 6 ||
          attrType == 4 ||
          attrType == 10 ||
          attrType == 8 ||
          attrType == 5 ||
          attrType == 33 )
      {
        // Percentage types are scaled by 100 with one decimal, so 0.125 gives "+12.5%".
        return heading + (value * 100).ToString("F1") + "%";
      }
      // Other types truncate toward zero, so -2.7 gives "-2" and 2.7 gives "+2".
      return heading + (value < 0 ? Mathf.CeilToInt(value) : Mathf.FloorToInt(value));
    }

    /// <summary>
    /// Uses the same type split as the string version, but percentage types keep the raw fraction
    /// rounded to three decimals, so 0.12345 gives 0.123, while other types truncate toward zero.
    /// </summary>
    public float GetAttrFloatValue(int attrType, float value)
    {
      if (attrType == 2 ||
          attrType == 6 ||
          attrType == 4 ||
          attrType == 10 ||
          attrType == 8 ||
          attrType == 5 ||
          attrType == 33 )
      {
        return (float)System.Math.Round(value, 3);
      }
      return value < 0 ? Mathf.CeilToInt(value) : Mathf.FloorToInt(value);
    }

    public string GetDisplayInfo(int itemId, out int color)
    {
      // color is set to 1 on every path.
      color = 1;
      var itemInfo = ItemManager.Instance.GetItemById(itemId);
      if (itemInfo == null)
        return string.Empty;
      string[] runeinfo = itemInfo.element.iteminfo.Split(',');
      // Returns "RuneSp" plus the first comma-separated field of the item's iteminfo, so "5,x"
      // gives "RuneSp5".
      return "RuneSp" + runeinfo[0];
    }

    public bool IsSupportRune(int runeID)
    {
      return IsRuneIncludedInType(runeID, SupportRuneTypeIDs);
    }

    public bool IsDefenseRune(int runeID)
    {
      return IsRuneIncludedInType(runeID,DefenseRuneTypeIDs);
    }

    public bool IsOffenseRune(int runeID)
    {
      return IsRuneIncludedInType(runeID, OffenseRuneTypeIDs);
    }

    /// <summary>
    /// To check whether the rune defined by runeID is included in types defined by constTypeIDs.
    /// </summary>
    /// <param name="runeID">The ID of the rune of interest.</param>
    /// <param name="constTypeIDs">The types in which whether the id is found</param>
    private bool IsRuneIncludedInType(int runeID, int[] constTypeIDs)
    {
      // Classification reads the COMMON-rarity row, so the rune must have one in the upgrade
      // table.
      var runeUpgradeInfo = GetUpgradeInfoByIdAndRarity(runeID,RuneRarity.COMMON);
      int runeType = runeUpgradeInfo.element.type;

      return System.Array.Exists(constTypeIDs, (type) => { return type == runeType; });
    }

    public int[] GetRuneAttrIDsForRune(int runeID)
    {
      var runeUpgradeInfo = GetUpgradeInfoByIdAndRarity(runeID,RuneRarity.COMMON);
      string[] allID = runeUpgradeInfo.element.attr.Split(';');
      int[] res = new int[allID.Length];
      for (int i = 0; i < allID.Length; ++i)
      {
        // Unlike IDParser, int.Parse throws on a malformed token instead of returning null.
        res[i] = int.Parse(allID[i]);
      }
      return res;
    }

    public List<RuneWordInfo> GetRuneWordInfo()
    {
      // This is the stored list itself, so changes made by the caller alter the manager's data.
      return m_runeWordInfo;
    }

    public RuneWordAttrInfo GetRuneWordAttrByAttrIDAndRarity(int runeWordAttrID, int rarity)
    {
      return m_runeWordAttrInfo.Find(x => x.runeWordAttr.attrid == runeWordAttrID && x.runeWordAttr.rarity == rarity);
    }

    public RuneWordInfo GetRuneWordInfoByID(int runeWordID)
    {
      return m_runeWordInfo.Find(x=>x.runeWord.wordid == runeWordID);
    }

    public Info_AttrList GetRuneAttrByAttrID(int attrID)
    {
      return m_runeAttrList.Find(x => x.attrlistid == attrID);
    }

    //This method returns the RuneAttrType of the input attrID
    public int GetCombinedAttrID(int attrID)
    {
      Info_AttrList ial = GetRuneAttrByAttrID(attrID);
      return ial.attrtype;
    }

    //This method will sort the rune attributes in a list based on their RuneAttrType.
    public void SortRuneAttributes(List<RuneAttribute> beforeSort)
    {
      // List.Sort is not stable, so attributes sharing a type may change their relative order.
      // Each comparison looks up both IDs in the attribute list again.
      beforeSort.Sort((x,y)=>GetCombinedAttrID(x.AttrID).CompareTo(GetCombinedAttrID(y.AttrID)));
    }
  }
}
