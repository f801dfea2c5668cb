using System;
using System.IO;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Tests
{
    /// <summary>
    /// Makes a folder that a test needs, and deletes again what was made with it when disposed.
    /// </summary>
    internal sealed class CreatedFolder : IDisposable
    {
        private readonly string _topmostCreated;

        public CreatedFolder(string path)
        {
            for (var folder = new DirectoryInfo(path); folder != null && !folder.Exists; folder = folder.Parent)
                _topmostCreated = folder.FullName;
            Directory.CreateDirectory(path);
        }

        public void Dispose()
        {
            if (_topmostCreated != null && Directory.Exists(_topmostCreated))
                Directory.Delete(_topmostCreated, true);
        }
    }
}
