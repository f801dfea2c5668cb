/*
 * When the page loads, it runs three steps in a fixed order: it loads the unsent printouts,
 * transfers them, and then opens a web page. The application shuts down at the end of every path,
 * including when loading or transfer gives up early. Loading deletes and reports corrupt
 * printouts, and it returns null when nothing is left to send. The transfer sends the printouts
 * one at a time through TransferService and moves each one to the sent directory after its send
 * completes. A callback from the send updates the progress bar by posting to the
 * SynchronizationContext that the constructor captured.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Classes;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Dialogs;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;
using System.Configuration;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Pages
{
    /// <summary>
    /// Interaction logic for TransferPage.xaml
    /// </summary>
    public partial class TransferPage : Page
    {
        /// <summary>
        /// Supplies the OrgId for the transfer and the nullable TransferPrintFiles and
        /// TransferLogFiles flags that control what gets loaded.
        /// </summary>
        private readonly LoginResult.Company _company;

        /// <summary>
        /// Lets the send callbacks update progress controls through Post instead of setting them
        /// directly.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext;

        private readonly int _userId;
        private readonly LoginService _loginService;

        public TransferPage(LoginResult.Company company, int userId)
        {
            InitializeComponent();

            _company = company;
            // Captures whatever context is current when the page is built, so posted updates run
            // wherever this constructor ran.
            _synchronizationContext = SynchronizationContext.Current;
            _userId = userId;
            _loginService = new LoginService();
        }

        /// <summary>
        /// Each stage shows its own message before signalling failure, so this handler only decides
        /// whether to continue or shut down.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var printouts = LoadPrintouts();
            // Null covers both "no printouts found" and "loading failed", and both end the
            // application.
            if (printouts == null)
            {
                Application.Current.Shutdown();
                return;
            }

            var transferSuccessful = await TransferPrintoutsAsync(printouts);
            if (!transferSuccessful)
            {
                Application.Current.Shutdown();
                return;
            }

            await OpenWebAsync();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Returns a non-empty list, or null after a message box has already told the user why.
        /// </summary>
        private List<Printout> LoadPrintouts()
        {
            try
            {
                CursorHelper.EnableWaitCursor();

                var storageService = new PrintoutsStorageService();
                // GetValueOrDefault turns an unset flag into false.
                var loadLogFiles = _company.TransferLogFiles.GetValueOrDefault();
                var loadedPrintouts = storageService.LoadUnsentPrintouts(_company.TransferPrintFiles.GetValueOrDefault(),
                                                                         loadLogFiles);

                // The corrupt entries are copied out first so their file names are still available
                // for the message after RemoveAll clears them from the loaded list.
                var corruptPrintouts = loadedPrintouts.Where(x => x.IsCorrupt).ToList();
                if (corruptPrintouts.Any())
                {
                    foreach (var corruptPrintout in corruptPrintouts)
                    {
                        storageService.DeletePrintout(corruptPrintout.IniFile.FullName);
                        ExceptionHelper.LogAndTryUploadException(corruptPrintout.CorruptPrintoutException);
                    }

                    loadedPrintouts.RemoveAll(x => x.IsCorrupt);
                    // Restores the cursor before the message box so the box does not appear under
                    // a wait cursor; the finally block restores it again.
                    CursorHelper.RestoreCursor();
                    this.ShowErrorMessageBox(string.Format(Texts.Printouts_CorruptPrintoutFound,
                                                           string.Join(", ", corruptPrintouts.Select(x => x.IniFile.Name))));
                }

                // If every printout was corrupt, the user sees the corrupt-printout error and then
                // this info box.
                if (loadedPrintouts.Count == 0)
                {
                    CursorHelper.RestoreCursor();
                    this.ShowInfoMessageBox(Texts.Printouts_NoneFound);
                    return null;
                }

                return loadedPrintouts;
            }
            catch (DiskAccessException diskAccessException)
            {
                ExceptionHelper.LogAndTryUploadException(diskAccessException);
                this.ShowErrorMessageBox(diskAccessException.Message);
            }
            catch (Exception exception)
            {
                ExceptionHelper.LogAndTryUploadException(exception);
                this.ShowErrorMessageBox(Texts.Printouts_UnableToLoadPrintouts_InternalError);
            }
            finally
            {
                CursorHelper.RestoreCursor();
            }

            // Reached only after one of the catch blocks has logged and shown the error.
            return null;
        }

        private async Task<bool> TransferPrintoutsAsync(List<Printout> printouts)
        {
            // The bar counts files, not printouts; for example, two printouts with 2 and 3 files
            // give a Maximum of 5.
            var totalNumberOfFiles = printouts.Sum(x => x.GetNumberOfFiles());
            pbTransfer.Maximum = totalNumberOfFiles;
            pbTransfer.Value = 0;

            var storageService = new PrintoutsStorageService();

            try
            {
                CursorHelper.EnableWaitCursor();

                var transferService = new TransferService(_userId, _company.OrgId);

                var filesTransferred = 0;
                var printoutsTransferred = 0;

                foreach (var printout in printouts)
                {
                    // The callback increments the shared file counter and posts it to the bar; the
                    // posted lambda reads the captured variable, so it shows the counter's value
                    // when the post runs.
                    await transferService.SendPrintoutAsync(printout, () =>
                    {
                        filesTransferred++;
                        _synchronizationContext.Post(o => pbTransfer.Value = filesTransferred, filesTransferred);
                    });

                    // Moving happens only after a send completes, so if a later printout fails,
                    // the earlier ones are already in the sent directory.
                    storageService.MoveToSentDirectory(printout);

                    printoutsTransferred++;
                    // The label counts whole printouts, unlike the bar, e.g. "1 of 2 invoices
                    // transferred" while the bar is at 3 of 5.
                    _synchronizationContext.Post(o => lblNumPrintoutsTransferred.Content = string.Format(Texts.Transfer_NumPrintoutsTransferredLabel,
                                                                                                         printoutsTransferred,
                                                                                                         printouts.Count), filesTransferred);
                }

                // Reached only when every printout has been sent and moved.
                storageService.PurgeUnsentFolders();
            }
            catch (TransferException transferException)
            {
                // HandleTransferException shows its own messages; returning false makes
                // Page_Loaded shut down.
                HandleTransferException(transferException);

                return false;
            }
            catch (DiskAccessException diskAccessException)
            {
                ExceptionHelper.LogAndTryUploadException(diskAccessException);
                this.ShowErrorMessageBox(diskAccessException.Message);

                return false;
            }
            finally
            {
                CursorHelper.RestoreCursor();
            }

            return true;
        }

        /// <summary>
        /// Every transfer error is logged locally, and the unsent folders are purged even though
        /// the transfer failed.
        /// </summary>
        private void HandleTransferException(TransferException ex)
        {
            ExceptionHelper.LogException(ex);

            // Communication errors are only logged; every other type is also uploaded.
            if (ex.ExceptionType != TransferExceptionType.CommunicationError)
            {
                ExceptionHelper.TryUploadException(ex);
            }

            this.ShowErrorMessageBox(ex.Message);

            // A purge failure gets its own message after the transfer error has been shown, and it
            // is not rethrown.
            try
            {
                var storageService = new PrintoutsStorageService();
                storageService.PurgeUnsentFolders();
            }
            catch (DiskAccessException diskAccessException)
            {
                ExceptionHelper.LogAndTryUploadException(diskAccessException);
                this.ShowErrorMessageBox(diskAccessException.Message);
            }
        }

        /// <summary>
        /// Opens the web address saved as preferred, or the one chosen in the dialog; a cancelled
        /// dialog opens nothing.
        /// </summary>
        private async Task OpenWebAsync()
        {
            // A preference saved in the registry skips the dialog entirely.
            var urlName = RegistryHelper.GetPreferredWebUrl();
            if (string.IsNullOrEmpty(urlName))
            {
                var chooseWebUrlWindow = new ChooseWebUrlWindow { Owner = Window.GetWindow(this) };
                chooseWebUrlWindow.ShowDialog();
                // A null Result means the dialog was closed without a choice.
                if (chooseWebUrlWindow.Result == null) return;

                urlName = chooseWebUrlWindow.Result.UrlName;
                // The choice is stored only when the user ticked "always open", so later runs skip
                // the dialog.
                if (chooseWebUrlWindow.Result.AlwaysOpenSelected)
                    RegistryHelper.SavePreferredWebUrl(urlName);
            }

            // The setting key is the URL name plus "WebUri", so a name X reads the key "XWebUri".
            // The path is appended directly, so the configured value needs its trailing slash, and
            // a missing key leaves only "invoices/unsent".
            var webUri = ConfigurationManager.AppSettings[urlName + "WebUri"] + "invoices/unsent";
            try
            {
                CursorHelper.EnableWaitCursor();
                Process.Start(new ProcessStartInfo(webUri));
            }
            catch (Exception e)
            {
                ExceptionHelper.LogAndTryUploadException(e);
                // The error message includes the full address that failed to open.
                this.ShowErrorMessageBox(string.Format(Texts.LaunchWebBrowser_ErrorMessage, webUri));
            }
            finally
            {
                CursorHelper.RestoreCursor();
            }
        }
    }
}
