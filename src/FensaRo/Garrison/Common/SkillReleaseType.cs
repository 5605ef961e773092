namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Where a skill's area is centred; read from Info_Skill.release_center (1 friend, 2 enemy,
    /// 3 neutral, 4 target). Only FRIEND centres on the caster.
    /// </summary>
    public enum SkillReleaseType
    {
        FRIEND = 1,
        ENEMY = 2,
        NEUTRAL = 3,
        TARGET = 4
    }
}
