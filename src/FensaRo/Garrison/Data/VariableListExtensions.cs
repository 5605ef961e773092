using System;
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    /// <summary>
    /// Reads the variable arrays that UpdatePlayerVariables and UpdateRoomVariables carry: one
    /// packaged map a variable, null when the key is absent.
    /// </summary>
    public static class VariableListExtensions
    {
        public static List<PlayerVariable> GetPlayerVariableList(this Dictionary<byte, object> data, byte key)
        {
            return GetList(data, key, one => new PlayerVariable(one));
        }

        public static List<RoomVariable> GetRoomVariableList(this Dictionary<byte, object> data, byte key)
        {
            return GetList(data, key, one => new RoomVariable(one));
        }

        static List<T> GetList<T>(Dictionary<byte, object> data, byte key, Func<Dictionary<byte, object>, T> read)
        {
            object[] list = data.GetValue<object[]>(key);
            if (list == null)
                return null;
            List<T> result = new List<T>();
            foreach (object one in list)
                result.Add(read((Dictionary<byte, object>)one));
            return result;
        }
    }
}
