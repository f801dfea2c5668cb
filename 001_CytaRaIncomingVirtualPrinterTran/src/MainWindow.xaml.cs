/*
 * Hosts the navigation frame and, once the window has loaded, runs an OpenID Connect sign-in with
 * settings from appSettings, shown in the WebViewBrowser dialog. A thrown exception and an error
 * result both end on LoginPage. A successful LoginResult is handed on to LoginPage2.
 */
using System;
using System.Configuration;
using System.Windows;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Dialogs;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Pages;
using IdentityModel.OidcClient;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Signs in through the browser window while the contacting page shows; a failed or
        /// cancelled sign-in falls back to the user name and password page.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            frmMain.Navigate(new ContactingCytaRaPage());

            // OidcClient passes RedirectUri to the browser as EndUrl. WebViewBrowser closes its
            // window on the first navigation starting with that address, so this setting must
            // match what the provider redirects to.
            var options = new OidcClientOptions
            {
                Authority = ConfigurationManager.AppSettings["AuthAuthority"],
                ClientId = ConfigurationManager.AppSettings["AuthClientId"],
                RedirectUri = ConfigurationManager.AppSettings["AuthRedirectUri"],
                Scope = "openid profile",
                Browser = new WebViewBrowser()
            };

            LoginResult result;
            try
            {
                result = await new OidcClient(options).LoginAsync(new LoginRequest());
            }
            catch (Exception ex)
            {
                ExceptionHelper.LogException(ex);
                // Null stands for a thrown exception, so the check below sends both kinds of
                // failure to the same page.
                result = null;
            }

            if (result == null || result.IsError)
            {
                // Only the error result is logged here, because the exception was already logged
                // in the catch.
                if (result != null)
                    ExceptionHelper.LogException(new Exception($"Sign-in failed: {result.Error}"));
                frmMain.Navigate(new LoginPage());
                return;
            }

            frmMain.Navigate(new LoginPage2(result));
        }
    }
}
