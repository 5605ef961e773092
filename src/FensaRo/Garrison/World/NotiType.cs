/*
 * Notice kinds: friends or guild members going online or offline, and adding a friend.
 */
namespace FensaRo.Garrison.World
{
    public enum NotiType
    {
        FRIENDONOFF,
        GUILDONOFF,
        ADDFRIEND
    }
}
