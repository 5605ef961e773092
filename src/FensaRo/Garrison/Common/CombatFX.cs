namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Combat sound sources of a unit or skill. NA makes no sound.
    /// </summary>
    public enum CombatFX
    {
        NA,
        ATTACK,
        SKILL1,
        SKILL2,
        DIE,
        KILL,
        DESTROY
    }
}
