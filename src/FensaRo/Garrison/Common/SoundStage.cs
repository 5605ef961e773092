/*
 * Declares the sound stages; NA, zero, is the only one.
 */
namespace FensaRo.Garrison.Common
{
    public enum SoundStage
    {
        NA = 0
    }
}
