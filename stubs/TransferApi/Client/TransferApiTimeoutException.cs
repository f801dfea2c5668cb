// Stand-in for the maker's Transfer API client, which cannot be had here: only the members that TransferApp calls.
using System;

namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Client
{
    /// <summary>
    /// Thrown when the Transfer API does not answer in time. The local stand-in always answers.
    /// </summary>
    public class TransferApiTimeoutException : Exception
    {
        public TransferApiTimeoutException(string message, Exception innerException) : base(message, innerException) { }
    }
}
