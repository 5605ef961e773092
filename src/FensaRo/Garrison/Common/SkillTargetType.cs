namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Who a skill selects or hits; read from Info_Skill.select_target and attack_target
    /// (1 friend, 2 enemy, 3 ground; the narrower kinds follow).
    /// </summary>
    public enum SkillTargetType
    {
        ALLIANCE = 1,
        OPPONENT = 2,
        GROUND = 3,
        SELF_ONLY = 4,
        ALLIANCE_TROOP = 5,
        ALLY_BUILDING = 6,
        OPPONENT_TROOP = 7,
        OPPONENT_BUILDING = 8
    }
}
