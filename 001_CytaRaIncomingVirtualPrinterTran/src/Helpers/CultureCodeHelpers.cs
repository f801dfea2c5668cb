using System;
using System.Globalization;
using System.Threading;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class CultureCodeHelpers.
    /// </summary>
    public static class CultureCodeHelpers
    {
        /// <summary>
        ///     Sets the culture.
        /// </summary>
        /// <remarks>
        ///     If a culture code exists in the registry it is used otherwise choice is made in the following order of precedence:
        ///     1) Default which overrules the 2) language in the os setting.
        ///     This logic is implemented in RegistryHelper.
        /// </remarks>
        public static void SetCulture()
        {
            try
            {
                // A culture stored for the user takes precedence over the machine default.
                var cultureCode = RegistryHelper.GetCultureCode();

                // Get default if registry setting is unavailable
                if (string.IsNullOrEmpty(cultureCode))
                {
                    cultureCode = RegistryHelper.GetDefaultCulture();

                    // Don't touch current culture if we don't have a code
                    if (string.IsNullOrEmpty(cultureCode))
                        return;
                }

                // An unknown culture code throws here and is only logged, so the current culture
                // stays as it was.
                var culture = new CultureInfo(cultureCode);

                // The DefaultThread values cover threads created later; the two Thread lines cover
                // the thread running now.
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogException(ex);
            }
        }
    }
}
