/*
 * Defines a text command message: the request sends a command string, and the response repeats the
 * command along with a list of result strings.
 */
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.LanvoFen
{
    internal class ExecuteCommand : NMServerCommand<ExecuteCommand.EventRequest, ExecuteCommand.EventResponse>
    {
        public override byte Code { get { return (byte)InternalCommand.ExecuteCommand; } }

        public static class IDs
        {
            public const byte Command = 0;
            public const byte Result = 1;
        }

        public class EventRequest : NMData
        {
            public string Command { get { return GetValue<string>(IDs.Command); } set { SetValue(IDs.Command, value); } }
        }

        public class EventResponse : NMData
        {
            public string Command { get { return GetValue<string>(IDs.Command); } set { SetValue(IDs.Command, value); } }
            /// <summary>
            /// The result is stored as a string array. The getter builds a new List from that array
            /// on every call, so editing the returned list leaves the stored value unchanged; the
            /// setter stores value.ToArray().
            /// </summary>
            public List<string> Result { get { return GetValue<string[]>(IDs.Result).ToList(); } set { SetValue(IDs.Result, value.ToArray()); } }
        }

        public class ReturnCodes : BaseReturnCodes { 
            public ReturnCodes():base() 
            {
            } 
        }
    }
}
