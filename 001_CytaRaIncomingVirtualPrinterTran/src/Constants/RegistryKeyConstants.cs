namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Constants
{
    /// <summary>
    ///     Class RegistryKeyConstants.
    /// </summary>
    public static class RegistryKeyConstants
    {
        /// <summary>
        ///     Class CurrentUser.
        /// </summary>
        public static class CurrentUser
        {
            /// <summary>
            ///     The transfer application
            /// </summary>
            // ReSharper disable once InconsistentNaming
            public const string TransferApp = @"HKEY_CURRENT_USER\Software\CytaRa Torralio\TransferApp";
        }

        /// <summary>
        ///     Class LocalMachine.
        /// </summary>
        public static class LocalMachine
        {
            /// <summary>
            /// The clientApp
            /// </summary>
            // ReSharper disable once InconsistentNaming
            public const string ClientApp = @"HKEY_LOCAL_MACHINE\Software\CytaRa Torralio\ClientApp";

            /// <summary>
            ///     The virtual printer
            /// </summary>
            // ReSharper disable once InconsistentNaming
            public const string VirtualPrinter = @"HKEY_LOCAL_MACHINE\Software\CytaRa Torralio\VirtualPrinter";
        }
    }
}
