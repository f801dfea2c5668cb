/*
 * Exception that pairs a message with a TransferExceptionType category so callers can react by
 * kind; TransferService.SendPrintoutAsync wraps each of its failures in it.
 */
using System;
namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions
{
    public class TransferException : Exception
    {
        public TransferExceptionType ExceptionType { get; set; }
        public TransferException(string msg, TransferExceptionType type) : base(msg)
        {
            ExceptionType = type;
        }
        public TransferException(string msg, Exception innerException, TransferExceptionType type) : base(msg, innerException)
        {
            ExceptionType = type;
        }
    }
}
