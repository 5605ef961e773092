/*
 * Attack states; ENTER is the only one and has value 0.
 */
namespace FensaRo.Garrison.Combat
{
    public enum AttackState
    {
        ENTER
    }
}
