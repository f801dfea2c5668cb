using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Arguments;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.ExceptionEncryption;
using System;
using System.Configuration;
using System.IO;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    /// <summary>
    ///     Class ExceptionHelper.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        ///     Logs the and try upload exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="isUnknownCompanyId">True for company id always should be null.</param>
        public static void LogAndTryUploadException(Exception ex, bool isUnknownCompanyId = false)
        {
            // The local log is written before the upload is tried, so an upload failure cannot
            // lose the record.
            LogException(ex);

            TryUploadException(ex, isUnknownCompanyId);
        }

        public static void TryUploadException(Exception ex, bool isUnknownCompanyId = false)
        {
            // Without an API client nothing is uploaded and only the local log remains.
            if (App.ApiClient != null)
            {
                //Try to upload the exception
                try
                {
                    // isUnknownCompanyId sends null, which avoids reading the company id again
                    // when reading it is what just failed.
                    var argument = new UploadApplicationExceptionArgument(!isUnknownCompanyId ? RegistryHelper.GetCompanyId() : default(int?),
                        $"{ex}");
                    App.ApiClient.UploadApplicationException(argument);
                }
                catch (Exception uploadException)
                {
                    // An upload failure is logged locally and not thrown again.
                    LogException(uploadException);
                }
            }
        }
        
        /// <summary>
        ///     Log an exception
        /// </summary>
        /// <param name="ex"></param>
        public static void LogException(Exception ex)
        {
            // The file name has one-second resolution, so two exceptions in the same second
            // overwrite each other.
            var file = Path.Combine(ApplicationConstants.LogDirectory,
                $"Exception_{DateTime.Now:yyyy-MM-dd HH-mm-ss}.txt");
            var contents = $"Exception: {ex}";
            try
            {
                //Check if we can dont encrypt exceptions logs from the config file
                if (string.Compare(ConfigurationManager.AppSettings["DontEncryptExceptionLogs"], bool.TrueString, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // The plain file holds ex.ToString() without the "Exception: " prefix used in
                    // the encrypted form.
                    File.WriteAllText(file, ex.ToString());
                }
                else
                {
                    var encryptedContents = ExceptionEncryptor.EncryptStringToBytes(contents);
                    File.WriteAllBytes(file, encryptedContents);
                }
            }
            catch
            {
                //Swallow the exception
            }
        }
    }
}
