using System;
namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions
{
    /// <summary>
    /// The update download could not be started, with a message that can be shown to the user.
    /// </summary>
    public class DownloadException : Exception
    {
        public DownloadException(string msg, Exception innerException) : base(msg, innerException) { }
    }
}
