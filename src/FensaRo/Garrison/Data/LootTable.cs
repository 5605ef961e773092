/*
 * Keeps a list of pairs, each an item ID and a payload, where the payload is either a quantity or
 * a packaged NMData dictionary. In the dictionary the list is stored as two parallel arrays under
 * Keys and Values. The dictionary constructor rebuilds the list from those arrays at once. AddUnit
 * appends to the list, and Package writes it back, so the stored arrays lag behind the list until
 * Package runs.
 */
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.Data
{
    public class LootTable : NMData
    {
        /// <summary>
        /// Null until rebuilt from data or created by the first AddUnit. Once it is set, GetUnits
        /// returns it without reading the arrays again.
        /// </summary>
        private List<KeyValuePair<int, object>> list;

        public LootTable(Dictionary<byte, object> data) : base(data)
        {
            GetUnits();
        }

        public LootTable() : base()
        {
        }

        public void AddUnit(int itemid, int qut, NMData data)
        {
            if (list == null)
            {
                list = new List<KeyValuePair<int, object>>();
            }

            object val = null;

            // When data is given, qut is dropped and the packaged dictionary is stored instead.
            // With no data, AddUnit(7, 3, null) stores the pair 7 and 3.
            if (data == null)
            {
                val = qut;
            }
            else
            {
                val = data.Package();
            }
            list.Add(new KeyValuePair<int, object>(itemid, val));
        }

        public List<KeyValuePair<int,object>> GetUnits()
        {
            if (list == null)
            {
                if (Exist(IDs.Keys) && Exist(IDs.Values))
                {
                    int[] keys = GetValue<int[]>(IDs.Keys);
                    object[] values = GetValue<object[]>(IDs.Values);

                    if (keys != null && values != null)
                    {
                        this.list = new List<KeyValuePair<int, object>>();
                        // Pairs entries by index, so values needs at least keys.Length entries;
                        // any extra values are ignored.
                        for (int i = 0; i < keys.Length; i++)
                        {
                            list.Add(new KeyValuePair<int, object>(keys[i], values[i]));
                        }
                    }

                    // Still null here when either stored array was null.
                    return list;

                }
                else
                {
                    return null;
                }
            }
            else
            {
                return list;
            }
        }

        public override Dictionary<byte, object> Package()
        {
            if (list != null)
            {
                SetValue(IDs.Keys, list.Select(o => o.Key).ToArray());
                SetValue(IDs.Values, list.Select(
                    o => 
                    {
                        // Entries added by AddUnit already hold dictionaries, so they pass through
                        // unchanged. Only NMData objects put into the list returned by GetUnits
                        // get packaged here.
                        if (typeof(NMData).IsAssignableFrom(o.Value.GetType()))
                            return ((NMData)o.Value).Package();
                        else
                            return o.Value;
                    }).ToArray());
            }

            // With no list, nothing is rewritten and the base dictionary is returned as it stands.
            return _Data;
        }

        public static class IDs
        {
            public const byte Keys = 0;
            public const byte Values = 1;
        }

    }
}
