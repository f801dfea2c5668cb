using System.Security.Principal;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class WinLogonHelper.
    /// </summary>
    public static class WinLogonHelper
    {
        /// <summary>
        ///     Gets the logged on username.
        /// </summary>
        /// <returns>string.</returns>
        public static string GetLoggedOnUsername()
        {
            // For "DOMAIN\\name" this returns "name"; a name without a backslash is returned
            // whole.
            var parts = WindowsIdentity.GetCurrent().Name.Split('\\');
            var username = "";
            foreach (var part in parts) username = part;
            return username;
        }
    }
}
