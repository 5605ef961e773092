/*
 * Actions the rune forge can take on a rune, from identifying it to comparing it.
 */
namespace FensaRo.Garrison.World
{
    public enum RuneForgeActionType
    {
        IDENTIFY,
        UPGRADE,
        COMBINE,
        SELL,
        EQUIP,
        COMPARE
    }
}
