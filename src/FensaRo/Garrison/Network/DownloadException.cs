/*
 * An exception that carries a message together with the exception that caused it.
 */
using System;

namespace FensaRo.Garrison.Network
{
    public class DownloadException : Exception
    {
        public DownloadException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
