/*
 * Logs the result of a debug action response: a warning when the return code is 0, otherwise an
 * error that shows the failing return code.
 */
using UnityEngine;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnDebugActionHandler
    {
        public static void HandleEvent( NMOperation.DebugAction evt )
        {
            if ( evt.ReturnCode == 0 )
            {
                Debug.LogWarning( "THIS IS A DEBUG RETURN" );
            }
            else
            {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed DebugAction: {0}", evt.ReturnCode);
            }
        }
    }
}
