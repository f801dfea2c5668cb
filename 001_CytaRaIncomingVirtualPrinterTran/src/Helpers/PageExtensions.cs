using System.Windows;
using System.Windows.Controls;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class PageExtensions.
    /// </summary>
    public static class PageExtensions
    {
        /// <summary>
        ///     The show error message box.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="msg">The message.</param>
        public static void ShowErrorMessageBox(this Page page, string msg)
        {
            // The page argument only makes this an extension method; the box has no owner window.
            MessageBox.Show(msg, Texts.Global_Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        ///     The show info message box.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="msg">The message.</param>
        public static void ShowInfoMessageBox(this Page page, string msg)
        {
            // Same as the error box, but with the information title and icon.
            MessageBox.Show(msg, Texts.Global_Information, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
