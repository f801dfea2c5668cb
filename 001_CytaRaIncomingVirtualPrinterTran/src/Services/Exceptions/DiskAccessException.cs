using System;
namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions
{
    /// <summary>
    /// A disk failure while loading or moving printouts, with a message that can be shown to the
    /// user.
    /// </summary>
    public class DiskAccessException : Exception
    {
        public DiskAccessException(string msg, Exception innerException) : base(msg, innerException) { }
    }
}
