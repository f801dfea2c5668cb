using System.Windows.Input;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class CursorHelper.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public static class CursorHelper
    {
        /// <summary>
        ///     Enables the wait cursor.
        ///     This will set a wait cursor for the entire application.
        /// </summary>
        public static void EnableWaitCursor()
        {
            // Setting the override cursor affects every window of the application until it is
            // reset.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        ///     Restores the cursor to its default cursor type.
        /// </summary>
        public static void RestoreCursor()
        {
            // Clearing the override lets every control show its own cursor again.
            Mouse.OverrideCursor = null;
        }
    }
}
