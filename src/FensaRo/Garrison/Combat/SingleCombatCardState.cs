/*
 * One card's state in a combat: alive, or dead with or without enough resource.
 */
namespace FensaRo.Garrison.Combat
{
    public enum SingleCombatCardState
    {
        Alive,
        Dead_EnoughResource,
        Dead_NotEnoughResource
    }
}
