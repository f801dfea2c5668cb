using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services
{
    /// <summary>
    /// Downloads the installer of a newer version into the Update folder of the data directory.
    /// </summary>
    public class DownloadUpdateService
    {
        private const string UpdateFolderName = "Update";
        private const string InstallerFileName = "CytaRaSetup.exe";

        /// <summary>
        /// Where the installer is written; set by BeginDownload.
        /// </summary>
        public string DownloadedFilePath { get; private set; }

        /// <summary>
        /// Starts the download and returns at once; progress and completion arrive through the
        /// handlers. A failure to start throws DownloadException.
        /// </summary>
        public void BeginDownload(Uri uri, DownloadProgressChangedEventHandler progressChanged, AsyncCompletedEventHandler completed)
        {
            var updateFolder = Path.Combine(ApplicationConstants.DataDirectory, UpdateFolderName);
            try
            {
                Directory.CreateDirectory(updateFolder);
            }
            catch (IOException ex)
            {
                throw new DownloadException(Texts.DownloadUpdate_DiskAccessException, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new DownloadException(Texts.DownloadUpdate_DiskAccessException, ex);
            }

            DownloadedFilePath = Path.Combine(updateFolder, InstallerFileName);

            var webClient = new WebClient();
            webClient.DownloadProgressChanged += progressChanged;
            webClient.DownloadFileCompleted += completed;
            webClient.DownloadFileCompleted += (sender, e) => webClient.Dispose();
            try
            {
                webClient.DownloadFileAsync(uri, DownloadedFilePath);
            }
            catch (WebException ex)
            {
                webClient.Dispose();
                throw new DownloadException(Texts.DownloadUpdate_WebException, ex);
            }
        }
    }
}
