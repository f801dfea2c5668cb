/*
 * Exception that carries a LoginError code beside its message, optionally wrapping an inner
 * exception; the settable Error property holds that code.
 */
using System;
namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions
{
    public class LoginException : Exception
    {
        public LoginError Error { get; set; }

        public LoginException(string msg, LoginError error) : base(msg)
        {
            Error = error;
        }

        public LoginException(string msg, LoginError error, Exception innerException) : base(msg, innerException)
        {
            Error = error;
        }
    }
}
