using System;
namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions
{
    /// <summary>
    /// Marks a printout whose ini file or listed files cannot be read as a printout.
    /// </summary>
    public class CorruptPrintoutException : Exception
    {
        public CorruptPrintoutException(string msg) : base(msg) { }

        public CorruptPrintoutException(string msg, Exception innerException) : base(msg, innerException) { }
    }
}
