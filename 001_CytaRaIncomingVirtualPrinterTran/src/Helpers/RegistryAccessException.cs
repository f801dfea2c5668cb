/*
 * Exception type that wraps an underlying failure together with a message.
 */
using System;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    public class RegistryAccessException : Exception
    {
        /// <summary>
        /// The original error is kept as InnerException for callers to inspect.
        /// </summary>
        public RegistryAccessException(string msg, Exception innerException): base(msg, innerException) { }
    }
}
