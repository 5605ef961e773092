/*
 * Provides a parameterless constructor and a static HandleStatusChange that does nothing.
 */
using FensaRo;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusConnect
    {
        public StatusConnect()
        {

        }

        public static void HandleStatusChange()
        {
        }
    }
}
