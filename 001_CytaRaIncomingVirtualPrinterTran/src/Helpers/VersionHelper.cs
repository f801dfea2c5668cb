/*
 * Reads file versions for the virtual printer's converter executable and for this application's
 * own assembly, for callers that need to know which builds are installed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class VersionHelper.
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        ///     Gets the virtual printer version.
        /// </summary>
        /// <returns>Version.</returns>
        public static Version GetVirtualPrinterVersion()
        {
            // The registry path wins, and only when it is null does the lookup fall back to
            // xconvert.exe beside the application.
            var xconvertPath = RegistryHelper.GetXConvertPath() ??
                               Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xconvert.exe");
            if (File.Exists(xconvertPath))
            {
                var version = FileVersionInfo.GetVersionInfo(xconvertPath);
                return new Version(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
            }
            // A missing file gives null rather than an exception.
            return null;
        }
        /// <summary>
        ///     Gets the transfer application version.
        /// </summary>
        /// <returns>Version.</returns>
        public static Version GetTransferAppVersion()
        {
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // Parsing FileVersion throws unless it has the major.minor[.build[.revision]] form.
            return new Version(version.FileVersion);
        }
    }
}
