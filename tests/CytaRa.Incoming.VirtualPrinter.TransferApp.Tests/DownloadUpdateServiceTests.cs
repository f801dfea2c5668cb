/*
 * Tests DownloadUpdateService.BeginDownload against a local temp file given as a file URI, so no
 * network is needed. Each test gets its own source path and, through CreatedFolder, the
 * application data folder. Dispose deletes the source, any file at DownloadedFilePath and only the
 * folders that CreatedFolder made. File.Delete does not throw for a missing file, which the
 * missing-source test relies on.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services;
using Xunit;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Tests
{
    /// <summary>
    /// The installer download that DownloadUpdatePage starts.
    /// </summary>
    public class DownloadUpdateServiceTests : IDisposable
    {
        private readonly string _source = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid() + ".exe");
        private readonly DownloadUpdateService _service = new DownloadUpdateService();
        private readonly CreatedFolder _dataFolder = new CreatedFolder(ApplicationConstants.DataDirectory);

        public void Dispose()
        {
            File.Delete(_source);
            if (_service.DownloadedFilePath != null) File.Delete(_service.DownloadedFilePath);
            _dataFolder.Dispose();
        }

        /// <summary>
        /// Turns the two callbacks into one awaitable result: completion sets it, and if thirty
        /// seconds pass first, Assert.Same fails the test instead of letting it hang.
        /// </summary>
        private async Task<AsyncCompletedEventArgs> DownloadAsync(Action onProgress)
        {
            var completed = new TaskCompletionSource<AsyncCompletedEventArgs>();
            _service.BeginDownload(new Uri(_source), (s, e) => onProgress(), (s, e) => completed.TrySetResult(e));
            var finished = await Task.WhenAny(completed.Task, Task.Delay(TimeSpan.FromSeconds(30)));
            Assert.Same(completed.Task, finished);
            return completed.Task.Result;
        }

        [Fact]
        public async Task BeginDownload_LeavesTheInstallerAtDownloadedFilePath()
        {
            // The cast wraps, so the bytes run 0 to 255 over and over.
            var installer = Enumerable.Range(0, 200000).Select(x => (byte)x).ToArray();
            File.WriteAllBytes(_source, installer);
            var progressReports = 0;

            var result = await DownloadAsync(() => progressReports++);

            Assert.Null(result.Error);
            Assert.True(progressReports > 0);
            Assert.Equal(installer, File.ReadAllBytes(_service.DownloadedFilePath));
        }

        [Fact]
        public async Task BeginDownload_MissingSourceCompletesWithAnError()
        {
            var result = await DownloadAsync(() => { });

            Assert.NotNull(result.Error);
        }
    }
}
