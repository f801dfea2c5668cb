/*
 * Asks the user to confirm a required update, downloads the installer from the given URI while
 * showing progress, and then hands off to it and ends the process. Page_Loaded starts the download
 * through DownloadUpdateService and passes it two callbacks. Progress updates go back through the
 * context captured in the constructor. On completion the page either reports the error and shuts
 * down, or writes and runs a batch file that starts the downloaded file. The service's
 * DownloadedFilePath, read after completion, places both the installer and the batch file.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Pages
{
    /// <summary>
    /// Interaction logic for DownloadUpdatePage.xaml
    /// </summary>
    public partial class DownloadUpdatePage
    {
        /// <summary>
        /// Captured when the page is constructed, so that download callbacks can post control
        /// updates back to it.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext;
        private readonly DownloadUpdateService _downloadService;
        private readonly Uri _downloadUri;

        public DownloadUpdatePage(Uri downloadUri)
        {
            InitializeComponent();
            _synchronizationContext = SynchronizationContext.Current;
            _downloadService = new DownloadUpdateService();
            _downloadUri = downloadUri;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The return after Shutdown keeps the download from starting while the app closes.
            if (MessageBox.Show(Texts.DownloadUpdate_UpdateNeeded, Texts.DownloadUpdate_UpdateNeededTitle, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                Application.Current.Shutdown();
                return;
            }

            try
            {
                // Only a DownloadException raised while starting is caught here; failures during
                // the transfer arrive later as e.Error in DownloadUpdateCompleted.
                _downloadService.BeginDownload(_downloadUri, DownloadProgressChanged, DownloadUpdateCompleted);
            }
            catch (DownloadException ex)
            {
                ExceptionHelper.LogAndTryUploadException(ex);
                this.ShowErrorMessageBox(ex.Message);
                Application.Current.Shutdown();
            }
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The progress bar is updated by posting to the captured context; the lambda reads e
            // directly and ignores its state argument.
            _synchronizationContext.Post(
                (o) => { pbDownload.Value = e.ProgressPercentage; },
                e.ProgressPercentage
            );
        }

        private void DownloadUpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ExceptionHelper.LogAndTryUploadException(e.Error);
                this.ShowErrorMessageBox(Texts.DownloadUpdate_GeneralException);
                Application.Current.Shutdown();
                return;
            }

            // A cancelled download skips the launch but still reaches Environment.Exit below.
            if (!e.Cancelled)
            {
                try
                {
                    StartDownloadedFileFromBatchFile();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.LogAndTryUploadException(ex);
                    this.ShowErrorMessageBox(Texts.DownloadUpdate_LaunchException);
                }
            }

            // Reached after a cancel, a started launch or a failed launch.
            Environment.Exit(0);
        }

        private void StartDownloadedFileFromBatchFile()
        {
            // update.bat is placed in the download folder, and File.Create overwrites any earlier
            // copy.
            var batchFilePath = Path.Combine(Path.GetDirectoryName(_downloadService.DownloadedFilePath), "update.bat");

            using (StreamWriter outputFile = new StreamWriter(File.Create(batchFilePath)))
            {
                outputFile.WriteLine("@ECHO OFF");
                // Sets code page 65001 (UTF-8) to match StreamWriter's default UTF-8 encoding, so
                // a non-ASCII installer path is read correctly.
                outputFile.WriteLine("chcp 65001 > nul 2>&1");
                outputFile.WriteLine("TIMEOUT /t 1 /nobreak > NUL");
                // %~f0 is the batch file's own full path, so the script deletes itself and then
                // starts the installer without a new window. Doubling % keeps percent signs in the
                // path from being read as variables; for example, C:\a%b\setup.exe is written as
                // C:\a%%b\setup.exe.
                outputFile.WriteLine("DEL \"%~f0\" & START \"\" /B \"" +
                                      _downloadService.DownloadedFilePath.Replace("%", "%%") + "\" /passive /runapp");
            }

            // No console window is shown, and the batch runs from the download folder.
            Process.Start(new ProcessStartInfo(batchFilePath)
            {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(batchFilePath)
            });
        }
    }
}
