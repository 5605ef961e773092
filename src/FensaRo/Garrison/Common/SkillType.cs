namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// What a skill does; read from Info_Skill.skill_type.
    /// </summary>
    public enum SkillType
    {
        DAMAGE = 1,
        HEAL = 2,
        BUFF = 3,
        TANK = 4
    }
}
