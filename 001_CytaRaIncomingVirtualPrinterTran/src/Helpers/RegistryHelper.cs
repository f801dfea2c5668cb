using System;
using System.IO;
using System.Security;
using Microsoft.Win32;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.SupportClasses;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class RegistryHelper.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        ///     Gets the x convert path.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetXConvertPath()
        {
            // Null when not set; the caller then falls back to the application folder.
            return (string) GetValue(RegistryKeyConstants.LocalMachine.VirtualPrinter, "XConvertPath", null);
        }

        /// <summary>
        ///     Gets the company identifier.
        /// </summary>
        /// <returns>System.Nullable&lt;System.Int32&gt;.</returns>
        public static int? GetCompanyId()
        {
            var companyIdEncrypted =
                GetValue(RegistryKeyConstants.CurrentUser.TransferApp, "CompanyId", null) as string;
            // A missing value gives null before any decryption is attempted.
            if (string.IsNullOrEmpty(companyIdEncrypted)) return null;
            try
            {
                var companyIdDecrypted = DataProtectionHelper.CurrentUser.Unprotect(companyIdEncrypted);
                // Decrypted text that is not a whole number gives null rather than throwing.
                return int.TryParse(companyIdDecrypted, out var cId) ? cId : default(int?);
            }
            catch (Exception ex)
            {
                // Passes true so that the upload does not read the company id again and recurse.
                ExceptionHelper.LogAndTryUploadException(ex, true);
                return default(int?);
            }
        }

        /// <summary>
        ///     Sets the company identifier.
        /// </summary>
        /// <param name="companyId">The company identifier.</param>
        public static void SetCompanyId(int companyId)
        {
            string companyIdEncrypted;
            try
            {
                companyIdEncrypted = DataProtectionHelper.CurrentUser.Protect(companyId.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogAndTryUploadException(ex);
                return;
            }

            // Protect only returns null for empty input, which cannot happen for a number's text.
            if (companyIdEncrypted != null)
                SetValue(RegistryKeyConstants.CurrentUser.TransferApp, "CompanyId",
                    companyIdEncrypted);
        }

        /// <summary>
        ///     Gets the last logged on username.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetUserName()
        {
            // Uc1 holds the user name in protected form; Uc2 holds the password.
            var usernameEncrypted =
                GetValue(RegistryKeyConstants.CurrentUser.TransferApp, "Uc1", null) as string;
            if (string.IsNullOrEmpty(usernameEncrypted)) return null;
            try
            {
                return DataProtectionHelper.CurrentUser.Unprotect(usernameEncrypted);
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogAndTryUploadException(ex);
                return null;
            }
        }

        /// <summary>
        ///     Sets the last logged on username.
        /// </summary>
        /// <param name="username">The username.</param>
        public static void SetUserName(string username)
        {
            // An empty name is not written, so an earlier stored name stays.
            if (string.IsNullOrEmpty(username)) return;
            string usernameEncrypted;
            try
            {
                usernameEncrypted = DataProtectionHelper.CurrentUser.Protect(username);
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogAndTryUploadException(ex);
                return;
            }

            if (usernameEncrypted != null)
                SetValue(RegistryKeyConstants.CurrentUser.TransferApp, "Uc1", usernameEncrypted);
        }

        /// <summary>
        ///     Gets the last used password.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetPassword()
        {
            var passwordEncrypted =
                GetValue(RegistryKeyConstants.CurrentUser.TransferApp, "Uc2", null) as string;
            if (string.IsNullOrEmpty(passwordEncrypted)) return null;
            try
            {
                return DataProtectionHelper.CurrentUser.Unprotect(passwordEncrypted);
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogAndTryUploadException(ex);
                return null;
            }
        }

        /// <summary>
        ///     Sets the the last used password.
        /// </summary>
        /// <param name="password">The password.</param>
        public static void SetPassword(string password)
        {
            // An empty password is not written, so an earlier stored password stays.
            if (string.IsNullOrEmpty(password)) return;
            string passwordEncrypted;
            try
            {
                passwordEncrypted = DataProtectionHelper.CurrentUser.Protect(password);
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogAndTryUploadException(ex);
                return;
            }

            if (passwordEncrypted != null)
                SetValue(RegistryKeyConstants.CurrentUser.TransferApp, "Uc2", passwordEncrypted);
        }

        /// <summary>
        ///     Gets whether the user wants to remember his username and password.
        /// </summary>
        /// <returns>System.Boolean.</returns>
        public static bool GetRememberUserCredentials()
        {
            // A missing or unparsable value makes remembering the default, which is true.
            if (!bool.TryParse(
                GetValue(RegistryKeyConstants.CurrentUser.TransferApp, "RememberUserCredentials", "")
                    as string, out var remember))
                return true;
            return remember;
        }

        /// <summary>
        ///     Sets whether the user wants to remember his username and password
        /// </summary>
        /// <param name="remember">if set to <c>true</c> [remember].</param>
        public static void SetRememberUserCredentials(bool remember)
        {
            // Stored as "True" or "False" text so bool.TryParse reads it back.
            SetValue(RegistryKeyConstants.CurrentUser.TransferApp, "RememberUserCredentials",
                remember.ToString());
        }
        /// <summary>
        ///     Gets the preferred web url for current user
        /// </summary>
        /// <returns>Name of web url</returns>
        public static string GetPreferredWebUrl()
        {
            // Empty string when the value has not been saved.
            return GetValue(RegistryKeyConstants.CurrentUser.TransferApp, "PreferredWebUrl", "") as string;
        }
        /// <summary>
        ///     Saves the preferred web url name for the current user
        /// </summary>
        /// <param name="name">Web url name</param>
        public static void SavePreferredWebUrl(string name)
        {
            SetValue(RegistryKeyConstants.CurrentUser.TransferApp, "PreferredWebUrl", name);
        }

        /// <summary>
        /// Gets the default culture set in the registry.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetDefaultCulture()
        {
            // Machine-wide default read from the local machine hive; null when absent.
            return GetValue(RegistryKeyConstants.LocalMachine.ClientApp, "DefaultCulture",
                null) as string;
        }

        /// <summary>
        ///     Gets the culture code.
        /// </summary>
        public static string GetCultureCode()
        {
            return GetValue(RegistryKeyConstants.CurrentUser.TransferApp, "CultureCode",
                null) as string;
        }

        /// <summary>
        /// Reads the token without checking its signature; the subject claim must be numeric or
        /// ToInt32 throws.
        /// </summary>
        public static int GetUserId(string token)
        {
            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(token);
            return Convert.ToInt32(jwtSecurityToken.Subject);
        }

        /// <summary>
        ///     Save the culture code to the registry.
        /// </summary>
        /// <param name="cultureCode">culture code</param>
        public static void SetCultureCode(string cultureCode)
        {
            // Null is stored as an empty string, which SetCulture treats as no user culture.
            SetValue(RegistryKeyConstants.CurrentUser.TransferApp, "CultureCode", cultureCode ?? "");
        }

        /// <summary>
        ///     Determine if we should send prints from all users on the local computer.
        /// </summary>
        /// <returns>true/false</returns>
        public static bool GetSendPrintoutsFromAllUsers()
        {
            try
            {
                // The cast requires a DWORD value; another type throws, is logged, and gives
                // false.
                var value = (int)(GetValue(RegistryKeyConstants.LocalMachine.ClientApp, "SendBatchesFromAllUsers", 0) ?? 0);
                // Only exactly 1 turns the setting on.
                if (value == 1)
                    return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogException(ex);
            }

            return false;
        }

        /// <summary>
        ///     Gets the value.
        /// </summary>
        /// <param name="keyName">Name.</param>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>System.Object.</returns>
        private static object GetValue(string keyName, string name, object defaultValue)
        {
            // Skip when trying to get a key from a missing roothive
            if (keyName == null)
                return null;

            try
            {
                // Returns null when the key does not exist and defaultValue when only the value is
                // missing.
                return Registry.GetValue(keyName, name, defaultValue);
            }
            catch (IOException ex)
            {
                // Registry failures are turned into RegistryAccessException with a localized
                // message naming the key.
                var message = string.Format(Texts.Global_CannotReadFromRegistryKey, keyName);
                throw new RegistryAccessException(message, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                var message = string.Format(Texts.Global_CannotReadFromRegistryKey, keyName);
                throw new RegistryAccessException(message, ex);
            }
            catch (SecurityException ex)
            {
                var message = string.Format(Texts.Global_CannotReadFromRegistryKey, keyName);
                throw new RegistryAccessException(message, ex);
            }
        }

        /// <summary>
        ///     Sets the value.
        /// </summary>
        /// <param name="keyName">Name.</param>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        private static void SetValue(string keyName, string name, object defaultValue)
        {
            // Skip when trying to get a key from a missing roothive
            if (keyName == null)
                return;

            try
            {
                // Creates the key if it is missing; the type of the stored value follows the
                // object passed in.
                Registry.SetValue(keyName, name, defaultValue);
            }
            catch (UnauthorizedAccessException ex)
            {
                var message = string.Format(Texts.Global_CannotWriteToRegistryKey, keyName);
                throw new RegistryAccessException(message, ex);
            }
            catch (SecurityException ex)
            {
                var message = string.Format(Texts.Global_CannotWriteToRegistryKey, keyName);
                throw new RegistryAccessException(message, ex);
            }
        }
    }
}
