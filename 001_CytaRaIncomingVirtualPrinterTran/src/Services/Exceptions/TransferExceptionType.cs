using System;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions
{
    /// <summary>
    ///     Enum TransferExceptionType
    /// </summary>
    public enum TransferExceptionType
    {
        /// <summary>
        ///     The undefined
        /// </summary>
        Undefined,

        /// <summary>
        ///     The communication error
        /// </summary>
        CommunicationError,

        /// <summary>
        ///     The internal error
        /// </summary>
        InternalError,

        /// <summary>
        ///     The corrupt file
        /// </summary>
        CorruptFile
    }
}
