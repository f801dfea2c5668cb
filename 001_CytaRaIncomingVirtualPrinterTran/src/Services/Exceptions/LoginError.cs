using System;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions
{
    /// <summary>
    ///     Enum LoginError
    /// </summary>
    public enum LoginError
    {
        /// <summary>
        ///     The invalid credentials
        /// </summary>
        InvalidCredentials = 1,

        /// <summary>
        ///     The communication error
        /// </summary>
        CommunicationError = 2,

        /// <summary>
        ///     The user is not connected to acompany
        /// </summary>
        UserIsNotConnectedToACompany = 3,

        /// <summary>
        ///     The undefined
        /// </summary>
        Undefined = 255
    }
}
