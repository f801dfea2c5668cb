using System;
using System.Security.Cryptography;
using System.Text;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class DataProtectionHelper.
    /// </summary>
    // ReSharper disable once IdentifierTypo
    public static class DataProtectionHelper
    {
        /// <summary>
        /// Extra entropy passed to DPAPI; reading a value back needs the same bytes as writing it.
        /// </summary>
        private static readonly byte[] _entropy =
            {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

        /// <summary>
        ///     Class CurrentUser.
        /// </summary>
        public static class CurrentUser
        {
            /// <summary>
            ///     Protects the specified credential.
            /// </summary>
            /// <param name="credential">The credential.</param>
            /// <returns>System.String.</returns>
            // ReSharper disable once InconsistentNaming
            public static string Protect(string credential)
            {
                // Empty input gives null, and callers treat null as nothing to store.
                if (string.IsNullOrEmpty(credential)) return null;
                // CurrentUser scope means only the same Windows account can decrypt the result,
                // and the Base64 text fits a registry string value.
                return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(credential),
                    _entropy, DataProtectionScope.CurrentUser));
            }

            /// <summary>
            ///     Unprotects the specified credential.
            /// </summary>
            /// <param name="credential">The credential.</param>
            /// <returns>System.String.</returns>
            public static string Unprotect(string credential)
            {
                if (string.IsNullOrEmpty(credential)) return null;
                // Malformed Base64 or data from another account throws; callers catch this and
                // fall back to null.
                var credBytes = Convert.FromBase64String(credential);
                var decryptBytes = ProtectedData.Unprotect(credBytes, _entropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(decryptBytes);
            }
        }
    }
}
