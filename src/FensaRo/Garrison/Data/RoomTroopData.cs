/*
 * Plain fields for one troop; RoomPlayerInfo.Troops spreads a list of these into parallel arrays
 * and back.
 */
namespace FensaRo.Garrison.Data
{
    public class RoomTroopData
    {
        public int ItemID;
        public float HitPoints;
        public string RunesEquipped;
        public string RunewordsEquipped;
        public string Skills;
        public int Level;
        public string FragsEquipped;
        public string Formation;
    }
}
