using System;
using System.IO;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Constants
{
    /// <summary>
    ///     Class ApplicationConstants.
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        ///     The company folder, as in the registry keys.
        /// </summary>
        private const string CompanyFolder = "CytaRa Torralio";

        /// <summary>
        ///     The transfer application's own data, under the user's local application data.
        /// </summary>
        public static readonly string DataDirectory =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyFolder, "TransferApp");

        /// <summary>
        ///     The exception logs.
        /// </summary>
        public static readonly string LogDirectory = Path.Combine(DataDirectory, "Logs");

        /// <summary>
        ///     The WebView2 user data of the sign-in windows.
        /// </summary>
        public static readonly string WebViewDirectory = Path.Combine(DataDirectory, "WebView2");

        /// <summary>
        ///     The virtual printer's data for all users, holding dirs.ini and PurgedUnsent.
        /// </summary>
        public static readonly string VirtualPrinterDataDirectory =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyFolder, "VirtualPrinter");
    }
}
