// Stand-in for the maker's Transfer API client, which cannot be had here: only the members that TransferApp calls.
using System;

namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Client
{
    /// <summary>
    /// Thrown when the Transfer API cannot be reached or cannot answer a request.
    /// </summary>
    public class TransferApiRequestException : Exception
    {
        public TransferApiRequestException(string message, Exception innerException) : base(message, innerException) { }
    }
}
