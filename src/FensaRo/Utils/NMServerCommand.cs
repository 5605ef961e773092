using System.Collections.Generic;

namespace FensaRo.Utils
{
    /// <summary>
    /// A command sent to the server: its code, the request it carries and the response and return
    /// code that come back.
    /// </summary>
    public abstract class NMServerCommand<TRequest, TResponse> : IServerCommand
        where TRequest : NMData, new()
        where TResponse : NMData, new()
    {
        /// <summary>
        /// Keys a response carries whatever the command: its data starts at key 0.
        /// </summary>
        public static class RESPONSE_KEY
        {
            public const byte DATA = 0;
        }

        public abstract byte Code { get; }

        public byte ReturnCode { get; set; }

        public TRequest Request { get; private set; }

        public TResponse Response { get; private set; }

        protected NMServerCommand()
        {
            Request = new TRequest();
            Response = new TResponse();
        }

        public Dictionary<byte, object> RequestPackage()
        {
            return Request.Package();
        }

        public Dictionary<byte, object> ResponsePackage()
        {
            return Response.Package();
        }

        public static T CreateCommand<T>() where T : NMServerCommand<TRequest, TResponse>, new()
        {
            return new T();
        }

        /// <summary>
        /// A command as received: the return code and the response over the received fields.
        /// </summary>
        public static T CreateCommand<T>(byte returnCode, Dictionary<byte, object> parameters) where T : NMServerCommand<TRequest, TResponse>, new()
        {
            T command = new T();
            command.ReturnCode = returnCode;
            command.Response.Load(parameters);
            return command;
        }
    }
}
