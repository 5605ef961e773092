using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Rune filter tabs (the value is the tab's index), and the rune attributes that shorten
    /// freeze and stun, which are the attribute types the units keep their rune values under.
    /// </summary>
    public enum RuneType
    {
        All = 0,
        Offense = 1,
        Defense = 2,
        Support = 3,
        RuneWord = 4,
        FreezeTimeReduce = RuneAttrType.Immune_Frozen,
        StunTimeReduce = RuneAttrType.Immune_Stun
    }
}
