namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Rune attribute ids (attrlistid of the attribute list table) in the order the detailed rune
    /// view lists them.
    /// </summary>
    public enum SingleRuneAttributeType
    {
        HP = 1,
        Casting_Speed = 2,
        Attack_Speed = 3,
        Movement_Speed = 4,
        Attack_ATK = 5,
        Ability_ATK = 6,
        _Attack_Ability_ATK = 7,
        Rune_Roll = 8
    }
}
