/*
 * Exception carrying a TransferFileError code from the transfer API, thrown during a transfer and
 * turned into a TransferException by TransferService.
 */
using System;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results.Enums;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services
{
    public class TransferFileException : Exception
    {
        public TransferFileError Error { get; set; }

        public TransferFileException(string msg, TransferFileError error) : base(msg)
        {
            Error = error;
        }
    }
}
