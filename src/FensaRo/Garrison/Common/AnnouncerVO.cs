namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Announcer lines; SoundManager uses the names as the sound switch values.
    /// </summary>
    public enum AnnouncerVO
    {
        BATTLE_BEGIN,
        VICTORY,
        DEFEAT,
        COOLDOWN,
        SKILL_COOLDOWN,
        NO_RESOURCES,
        UNDER_ATTACK,
        UNDER_SIEGE,
        POINT_LOSS,
        ALLYTOWER_DESTROY,
        ENEMYTOWER_DESTROY
    }
}
