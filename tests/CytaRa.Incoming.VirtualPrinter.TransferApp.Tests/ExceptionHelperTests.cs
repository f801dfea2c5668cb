/*
 * Checks that ExceptionHelper.LogException writes a file whose name starts with Exception_ into
 * the log folder, and that the file's bytes, read as UTF-8, do not show the message. CreatedFolder
 * makes the folder only if it is missing and removes only what it made. The finally block deletes
 * the written file even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using Xunit;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Tests
{
    public class ExceptionHelperTests
    {
        [Fact]
        public void LogException_WritesAnEncryptedLogFile()
        {
            using (new CreatedFolder(ApplicationConstants.LogDirectory))
            {
                ExceptionHelper.LogException(new InvalidOperationException("printer queue is broken"));

                // A log of the same second is overwritten, so the newest file is the one written.
                var written = new DirectoryInfo(ApplicationConstants.LogDirectory).GetFiles()
                    .OrderByDescending(x => x.LastWriteTimeUtc).First();
                try
                {
                    Assert.StartsWith("Exception_", written.Name);
                    var contents = File.ReadAllBytes(written.FullName);
                    Assert.NotEmpty(contents);
                    Assert.DoesNotContain("printer queue", Encoding.UTF8.GetString(contents));
                }
                finally
                {
                    written.Delete();
                }
            }
        }
    }
}
