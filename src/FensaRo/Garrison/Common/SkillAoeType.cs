namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Which units an area skill hits inside its radius; read from Info_Skill.aoe_style.
    /// </summary>
    public enum SkillAoeType
    {
        ALL = 1,
        FIRST = 2,
        LOWEST = 3,
        RANDOM = 4
    }
}
