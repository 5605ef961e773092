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
            object[] list = data.GetValue<object[]>(key);
            if (list == null)
                return null;
            List<PlayerVariable> result = new List<PlayerVariable>();
            foreach (object one in list)
                result.Add(new PlayerVariable((Dictionary<byte, object>)one));
            return result;
        }

        public static List<RoomVariable> GetRoomVariableList(this Dictionary<byte, object> data, byte key)
        {
            object[] list = data.GetValue<object[]>(key);
            if (list == null)
                return null;
            List<RoomVariable> result = new List<RoomVariable>();
            foreach (object one in list)
                result.Add(new RoomVariable((Dictionary<byte, object>)one));
            return result;
        }
    }
}
