/*
 * Runs the WPF application's startup: it builds a shared transfer API client from the configured
 * URI, creates the data, log and web view directories, applies a culture read from the registry
 * and hooks dispatcher exceptions. ApiClient and MainWebToken are static so the rest of the app
 * can reach them. Any unhandled UI exception is logged, shown, uploaded and then ends the app.
 */
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Client;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Assigned once in App_Startup, so it is null for any code that runs before startup.
        /// </summary>
        public static TransferApiClient ApiClient { get; set; }

        public static String MainWebToken { get; set; }

        private void App_Startup(Object sender, StartupEventArgs e)
        {
            ApiClient = new TransferApiClient(ConfigurationManager.AppSettings["TransferApiUri"]);
            // Directory.CreateDirectory does nothing when the folder already exists, so this runs
            // on every launch without error.
            CreateDirectories();
            SetCulture();
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        private static void CreateDirectories()
        {
            Directory.CreateDirectory(ApplicationConstants.DataDirectory);
            Directory.CreateDirectory(ApplicationConstants.LogDirectory);
            Directory.CreateDirectory(ApplicationConstants.WebViewDirectory);
        }

        private static void SetCulture()
        {
            try
            {
                String cultureCode = RegistryHelper.GetCultureCode();
                // With no stored culture, the registry default is used; if that is also empty, the
                // process keeps the system culture.
                if (String.IsNullOrEmpty(cultureCode))
                {
                    cultureCode = RegistryHelper.GetDefaultCulture();
                    if (String.IsNullOrEmpty(cultureCode))
                        return;
                }
                CultureInfo culture = new CultureInfo(cultureCode);
                // The Default* properties cover threads created later, while the CurrentThread
                // assignments cover the already running UI thread.
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
            catch (Exception exception)
            {
                // An unknown culture code throws in the CultureInfo constructor; it is only
                // logged, so startup continues with the system culture.
                ExceptionHelper.LogException(exception);
            }
        }

        private void OnDispatcherUnhandledException(Object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ExceptionHelper.LogException(e.Exception);
            MessageBox.Show(e.Exception is RegistryAccessException ?
                            e.Exception.Message : Texts.Global_InternalErrorMessage, Texts.Global_Error,
                            MessageBoxButton.OK, MessageBoxImage.Error);
            ExceptionHelper.TryUploadException(e.Exception, false);
            // Marking the exception handled stops WPF's default crash, so Shutdown closes the app
            // after the message and upload.
            e.Handled = true;
            Shutdown();
        }
    }
}
