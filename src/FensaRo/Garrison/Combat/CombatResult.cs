/*
 * Combat outcome; NA, value 0 and the default, means no result yet.
 */
namespace FensaRo.Garrison.Combat
{
    public enum CombatResult
    {
        NA,
        Win,
        Lose
    }
}
