/*
 * Typed view over a byte-keyed dictionary for one player in a room: master ID, nickname, team, XP,
 * avatar and a list of troops. Scalar fields sit under keys 0 to 4. Troops are stored column-wise
 * as eight parallel arrays under keys 10 to 17, one array per RoomTroopData field. The Troops
 * property converts between those arrays and a list.
 */
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.Data
{
    public class RoomPlayerInfo : NMData
    {
        public RoomPlayerInfo(Dictionary<byte, object> data) : base(data) { }

        public RoomPlayerInfo() : base() { }

        public int MasterID
        {
            get
            {
                return GetValue<int>(IDs.MasterID);
            }
            set
            {
                SetValue(IDs.MasterID, value);
            }
        }

        public string NickName
        {
            get
            {
                return GetValue<string>(IDs.NickName);
            }
            set
            {
                SetValue(IDs.NickName, value);
            }
        }

        public byte TeamID
        {
            get
            {
                return GetValue<byte>(IDs.TeamID);
            }
            set
            {
                SetValue(IDs.TeamID, value);
            }
        }

        public int XP
        {
            get
            {
                return GetValue<int>(IDs.XP);
            }
            set
            {
                SetValue(IDs.XP, value);
            }
        }

        public int Avatar
        {
            get
            {
                return GetValue<int>(IDs.Avatar);
            }
            set
            {
                SetValue(IDs.Avatar, value);
            }
        }

        public List<RoomTroopData> Troops
        {
            get
            {
                // Builds a new list on every read. Changes to the returned troops are kept only if
                // the list is assigned back to Troops.
                List<RoomTroopData> list = new List<RoomTroopData>();

                // Only the ItemID array decides whether any troops exist. Without it the result is
                // empty, even if other arrays are present.
                if (!Exist(IDs.ItemID))
                {
                    return list; // no list
                }

                int[] ids = GetValue<int[]>(IDs.ItemID);
                // HitPoints is the only array allowed to be absent, in which case each troop gets
                // 0. The other arrays are indexed directly and must each hold at least ids.Length
                // entries. For example, ids {101, 102} with no HitPoints yields two troops at 0
                // hit points.
                float[] hp = GetValue<float[]>(IDs.HitPoints);
                string[] runes = GetValue<string[]>(IDs.RunesEquipped);
                string[] skills = GetValue<string[]>(IDs.Skills);
                int[] level = GetValue<int[]>(IDs.Level);
                string[] frags = GetValue<string[]>(IDs.Frags);
                string[] formations = GetValue<string[]>(IDs.Formation);
                string[] runewords = GetValue<string[]>(IDs.RunewordsEquipped);

                for (int i = 0; i < ids.Length; i++)
                {
                    list.Add(new RoomTroopData()
                    {
                        ItemID = ids[i],
                        HitPoints = hp == null ? 0 : hp[i],
                        RunesEquipped = runes[i],
                        RunewordsEquipped = runewords[i],
                        Level = level[i],
                        Skills = skills[i],
                        FragsEquipped = frags[i],
                        Formation = formations[i]
                    });
                }

                return list;
            }

            set
            {
                // Index i in every array describes troop i, so all eight arrays are built from the
                // same list in the same order. An empty list writes empty arrays, which read back
                // as an empty list.
                SetValue(IDs.ItemID, value.Select(o => o.ItemID).ToArray());
                SetValue(IDs.HitPoints, value.Select(o => o.HitPoints).ToArray());
                SetValue(IDs.RunesEquipped, value.Select(o => o.RunesEquipped).ToArray());
                SetValue(IDs.RunewordsEquipped, value.Select(o => o.RunewordsEquipped).ToArray());
                SetValue(IDs.Level, value.Select(o => o.Level).ToArray());
                SetValue(IDs.Skills, value.Select(o => o.Skills).ToArray());
                SetValue(IDs.Frags, value.Select(o => o.FragsEquipped).ToArray());
                SetValue(IDs.Formation, value.Select(o => o.Formation).ToArray());
            }
        }

        /// <summary>
        /// Scalar player entries use keys 0 to 4 and troop arrays use 10 to 17. A new troop field
        /// needs its own key plus matching lines in both Troops accessors.
        /// </summary>
        private class IDs
        {
            public const byte MasterID = 0;
            public const byte NickName = 1;
            public const byte TeamID = 2;
            public const byte XP = 3;
            public const byte Avatar = 4;
            public const byte ItemID = 10;
            public const byte HitPoints = 11;
            public const byte RunesEquipped = 12;
            public const byte Skills = 13;
            public const byte Level = 14;
            public const byte Frags = 15;
            public const byte Formation = 16;
            public const byte RunewordsEquipped = 17;
        }
    }
}
