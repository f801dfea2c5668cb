using System;
using System.Configuration;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Pages
{
    /// <summary>
    ///     Class LoginPage.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Page" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    // ReSharper disable RedundantExtendsListEntry
    // ReSharper disable once PartialTypeWithSinglePart
    public partial class LoginPage : Page
    {
        /// <summary>
        ///     The login service
        /// </summary>
        private readonly LoginService _loginService;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LoginPage" /> class.
        /// </summary>
        public LoginPage()
        {
            // InitializeComponent must run first so the named controls exist before the stored
            // credentials are copied into them.
            InitializeComponent();

            // A missing or unparsable registry value counts as true, so a first run starts with
            // "Remember me" checked.
            var rememberUserCredentials = RegistryHelper.GetRememberUserCredentials();
            if (rememberUserCredentials)
            {
                // Either value can come back null when nothing was stored or decryption failed;
                // the boxes then stay empty.
                tbUserName.Text = RegistryHelper.GetUserName();
                pbPassword.Password = RegistryHelper.GetPassword();
            }

            cbRemember.IsChecked = rememberUserCredentials;
            
            _loginService = new LoginService();
        }

        /// <summary>
        ///     Handles the Click event of the btnNext control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Without a navigation host the update page could not be shown, so the click does
            // nothing.
            if (NavigationService == null) return;
            CursorHelper.EnableWaitCursor();
            LoginResult user;
            try
            {
                // Both fields are trimmed before sign-in, but the untrimmed text is what gets
                // stored below.
                user = await _loginService.LoginAsync(tbUserName.Text.Trim(), pbPassword.Password.Trim());
            }
            catch (LoginException ex)
            {
                ExceptionHelper.LogException(ex);
                MessageBox.Show(ex.Message, Texts.Login_Failed, MessageBoxButton.OK, MessageBoxImage.Error);
                // Only communication and undefined failures open the status page; wrong
                // credentials and a missing company only show the message.
                if (ex.Error == LoginError.CommunicationError || ex.Error == LoginError.Undefined)
                    OpenOperationStatusWebPage();
                return;
            }
            finally
            {
                // Runs on success and on a caught login failure, so the wait cursor never stays
                // on.
                CursorHelper.RestoreCursor();
            }

            // Credentials are written only when the box is checked; unchecking does not clear
            // values saved earlier.
            if (cbRemember.IsChecked == true)
            {
                RegistryHelper.SetUserName(tbUserName.Text);
                RegistryHelper.SetPassword(pbPassword.Password);
            }

            RegistryHelper.SetRememberUserCredentials(cbRemember.IsChecked == true);
            // The culture is stored for the next start; the running culture is not changed here.
            RegistryHelper.SetCultureCode(user.UserCultureCode);
            // When no update is required the page stays where it is.
            if (user.UpdateRequired)
            {
                var downloadUpdatePage = new DownloadUpdatePage(new Uri(user.DownloadUpdateUri));
                NavigationService.Navigate(downloadUpdatePage);
            }
        }

        /// <summary>
        ///     Handles the MouseClick event of the ForgotPassword control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ForgotPassword_MouseClick(object sender, RoutedEventArgs e)
        {
            var url = ConfigurationManager.AppSettings["RecoverPasswordUri"];
            // The user name is escaped so characters such as + or & survive as part of the email
            // query value.
            var uri = string.IsNullOrWhiteSpace(tbUserName.Text) ? url : url + "?email=" + Uri.EscapeDataString(tbUserName.Text);
            try
            {
                // If the link with the email fails to start, the plain address is tried once; a
                // failure there is not caught.
                Process.Start(new ProcessStartInfo(uri));
            }
            catch
            {
                Process.Start(new ProcessStartInfo(url));
            }
        }

        /// <summary>
        ///     Handles the MouseClick event of the CreateAccount control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CreateAccount_MouseClick(object sender, RoutedEventArgs e)
        {
            var url = ConfigurationManager.AppSettings["CreateAccountUri"];
            var uri = string.IsNullOrWhiteSpace(tbUserName.Text) ? url : url + "?email=" + Uri.EscapeDataString(tbUserName.Text);
            try
            {
                Process.Start(new ProcessStartInfo(uri));
            }
            catch
            {
                Process.Start(new ProcessStartInfo(url));
            }
        }

        private void OpenOperationStatusWebPage()
        {
            var uri = ConfigurationManager.AppSettings["OperationStatusPageUri"];
            // With no status page configured nothing is opened.
            if (string.IsNullOrEmpty(uri)) return;
            try
            {
                CursorHelper.EnableWaitCursor();
                Process.Start(new ProcessStartInfo(uri));
            }
            finally
            {
                CursorHelper.RestoreCursor();
            }
        }
    }
}
