/*
 * Checks that CultureCodeHelpers.SetCulture takes its culture from the registry, where a code
 * stored through RegistryHelper.SetCultureCode wins over the machine-wide DefaultCulture. xUnit
 * builds one instance per test, so de-DE is written under HKEY_LOCAL_MACHINE before each test.
 * Dispose removes the current user's TransferApp key and that machine value, restores the saved
 * thread cultures and clears the process-wide defaults, so no test sees another test's culture.
 */
using System;
using System.Globalization;
using System.Threading;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using Microsoft.Win32;
using Xunit;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Tests
{
    /// <summary>
    /// The culture that start-up and LoginPage2 set from the registry.
    /// </summary>
    public class CultureCodeHelpersTests : IDisposable
    {
        private const string TransferAppKey = @"Software\CytaRa Torralio\TransferApp";
        private const string ClientAppKey = @"Software\CytaRa Torralio\ClientApp";

        /// <summary>
        /// Read when the instance is built, before the test changes anything.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public CultureCodeHelpersTests()
        {
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ClientAppKey, "DefaultCulture", "de-DE");
        }

        public void Dispose()
        {
            // Passing false keeps both removals from throwing when nothing is there, and
            // OpenSubKey gives null for a missing key, hence the null check.
            Registry.CurrentUser.DeleteSubKeyTree(TransferAppKey, false);
            using (var key = Registry.LocalMachine.OpenSubKey(ClientAppKey, true))
                key?.DeleteValue("DefaultCulture", false);
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.DefaultThreadCurrentUICulture = null;
        }

        [Fact]
        public void SetCulture_UsersCultureWinsOverTheMachineDefault()
        {
            CultureCodeHelpers.SetCulture();
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);

            RegistryHelper.SetCultureCode("sv-SE");
            CultureCodeHelpers.SetCulture();

            Assert.Equal("sv-SE", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal("sv-SE", CultureInfo.DefaultThreadCurrentCulture.Name);
        }

        [Fact]
        public void SetCulture_UnknownCodeLeavesTheCultureAsItWas()
        {
            RegistryHelper.SetCultureCode("sv-SE");
            CultureCodeHelpers.SetCulture();

            // A code that names no culture must leave sv-SE in place without throwing.
            RegistryHelper.SetCultureCode("not a culture!");
            CultureCodeHelpers.SetCulture();

            Assert.Equal("sv-SE", Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
