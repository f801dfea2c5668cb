/*
 * Exercises the printout storage service against real folders and files. Before each test the
 * constructor makes a fresh temp root holding two user folders, each with an Unsent folder, and
 * writes a dirs.ini in the virtual printer data folder that lists both. Tests then write printouts
 * as an ini plus xml, tiff, print and log files and check loading, filing to Sent, purging and
 * deleting. Dispose removes the temp root, the dirs.ini, any PurgedUnsent folder and the
 * machine-wide registry value that widens loading to all users, so no test sees another's
 * leftovers.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;
using Microsoft.Win32;
using Xunit;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Tests
{
    /// <summary>
    /// The printouts that TransferPage loads, sends and files, in folders that dirs.ini lists.
    /// </summary>
    public class PrintoutsStorageServiceTests : IDisposable
    {
        /// <summary>
        /// Registry key under HKEY_LOCAL_MACHINE that some tests write to and Dispose cleans, so
        /// tests that set it need write access there.
        /// </summary>
        private const string ClientAppKey = @"Software\CytaRa Torralio\ClientApp";

        /// <summary>
        /// A new GUID per test class instance gives each test its own root folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "printouts-" + Guid.NewGuid());
        private readonly string _userDir;
        private readonly string _otherUserDir;
        private readonly string _logDir;
        private readonly string _dirsIni = Path.Combine(ApplicationConstants.VirtualPrinterDataDirectory, "dirs.ini");
        /// <summary>
        /// Same date format the Sent and PurgedUnsent folders are expected to be named with.
        /// </summary>
        private readonly string _today = DateTime.Now.ToString("yyyy-MM-dd");
        private readonly PrintoutsStorageService _service = new PrintoutsStorageService();
        /// <summary>
        /// Disposed last in Dispose, after dirs.ini and PurgedUnsent inside that folder are
        /// removed.
        /// </summary>
        private readonly CreatedFolder _dataFolder = new CreatedFolder(ApplicationConstants.VirtualPrinterDataDirectory);

        public PrintoutsStorageServiceTests()
        {
            // The folder named after the logged-on user is the only one loaded by default, as the
            // all-users test below checks; the other user gets an arbitrary name.
            _userDir = Path.Combine(_root, WinLogonHelper.GetLoggedOnUsername());
            _otherUserDir = Path.Combine(_root, "someoneelse");
            _logDir = Directory.CreateDirectory(Path.Combine(_root, "logs")).FullName;
            Directory.CreateDirectory(Path.Combine(_userDir, "Unsent"));
            Directory.CreateDirectory(Path.Combine(_otherUserDir, "Unsent"));
            // The service finds the user folders through these [Dirs] entries, so both folders
            // must be listed here before any service call.
            File.WriteAllText(_dirsIni, $"[Dirs]\nUser1={_userDir}\nUser2={_otherUserDir}\n");
        }

        public void Dispose()
        {
            // The recursive delete also removes the Sent folders and the log folder created under
            // the root.
            Directory.Delete(_root, true);
            File.Delete(_dirsIni);
            var purged = Path.Combine(ApplicationConstants.VirtualPrinterDataDirectory, "PurgedUnsent");
            // Only the purge tests create this folder, so it is deleted only when present.
            if (Directory.Exists(purged)) Directory.Delete(purged, true);
            _dataFolder.Dispose();
            // The key or value may not exist when a test never set it; the null check and the
            // false flag keep Dispose from throwing then.
            using (var key = Registry.LocalMachine.OpenSubKey(ClientAppKey, true))
                key?.DeleteValue("SendBatchesFromAllUsers", false);
        }

        private string Unsent(string userDir, string fileName = "")
        {
            // With the default empty name the result is the Unsent folder itself.
            return Path.Combine(userDir, "Unsent", fileName);
        }

        /// <summary>
        /// Writes a printout with two tiffs, an xml, a print file, a log and encryption details;
        /// <paramref name="iniText"/> replaces the ini text when given.
        /// </summary>
        private void WritePrintout(string userDir, string name, string iniText = null)
        {
            File.WriteAllText(Unsent(userDir, name + ".xml"), $"<invoice name=\"{name}\" />");
            File.WriteAllText(Unsent(userDir, name + "_1.tif"), "tiff one of " + name);
            File.WriteAllText(Unsent(userDir, name + "_2.tif"), "tiff two of " + name);
            File.WriteAllText(Unsent(userDir, name + ".emf"), "print file of " + name);
            // The log goes into the separate log folder that the ini's [Dirs] LOG entry points to,
            // not into Unsent.
            File.WriteAllText(Path.Combine(_logDir, name + ".log"), "log of " + name);
            // Each file section names the files written above; Count=2 matches the two tiffs, and
            // the [Encryption] block is read into the xml's encryption details.
            File.WriteAllText(Unsent(userDir, name + ".ini"), iniText ??
                $"[Document]\nJobID=7\nTotalPages=2\nName={name}\n" +
                $"[FileType3]\nCount=2\nFile0={name}_1.tif\nFile1={name}_2.tif\n" +
                $"[FileType4]\nFile0={name}.xml\nEncryption=2\n" +
                $"[FileType1]\nCount=1\nFile0={name}.emf\n" +
                $"[Dirs]\nLOG={_logDir}\n[LogFiles]\nXConvert={name}.log\n" +
                "[Encryption]\nPublicEncryption=RSA\nSessionEncryption=AES\nIV=AQID\nSessionKey=BAUG\nPublicKey=BwgJ\n");
        }

        [Fact]
        public void LoadUnsentPrintouts_LoadsTheUsersPrintoutsSortedWithTheirFiles()
        {
            // Written in reverse order so the assertion shows that loading sorts by name, not by
            // creation.
            WritePrintout(_userDir, "b");
            WritePrintout(_userDir, "a");

            // Both flags set so print files and log files are loaded too; the next test shows they
            // are left out otherwise.
            var printouts = _service.LoadUnsentPrintouts(true, true);

            Assert.Equal(new[] { "a", "b" }, printouts.Select(x => x.Name));
            var printout = printouts[0];
            Assert.False(printout.IsCorrupt);
            Assert.Equal(7, printout.JobId);
            Assert.Equal(2, printout.TotalPages);
            var xml = File.ReadAllBytes(Unsent(_userDir, "a.xml"));
            Assert.Equal("a.xml", printout.XmlFile.Name);
            Assert.Equal(xml, printout.XmlFile.Data);
            // The hash must be the MD5 of the raw xml bytes as read from disk.
            Assert.Equal(MD5.Create().ComputeHash(xml), printout.XmlFile.MD5);
            Assert.Equal(xml.Length, printout.XmlFile.Size);
            Assert.True(printout.XmlFile.Encrypted);
            Assert.Equal(new byte[] { 4, 5, 6 }, printout.XmlFile.EncryptionDetails.SessionKey);
            Assert.Equal(new[] { "a_1.tif", "a_2.tif" }, printout.TiffFiles.Select(x => x.Name));
            Assert.Equal(Encoding.UTF8.GetBytes("tiff two of a"), printout.TiffFiles[1].Data);
            Assert.Equal("a.emf", printout.PrintFiles.Single().Name);
            Assert.Equal(Encoding.UTF8.GetBytes("log of a"), printout.LogFiles.Single().Data);
            // The count is six while the printout has five data files besides its ini.
            Assert.Equal(6, printout.GetNumberOfFiles());
        }

        [Fact]
        public void LoadUnsentPrintouts_LeavesPrintAndLogFilesOutUnlessAsked()
        {
            WritePrintout(_userDir, "a");

            var printout = _service.LoadUnsentPrintouts(false, false).Single();

            Assert.Empty(printout.PrintFiles);
            Assert.Empty(printout.LogFiles);
            Assert.Equal(2, printout.TiffFiles.Count);
        }

        [Fact]
        public void LoadUnsentPrintouts_TakesOtherUsersOnlyWhenSendingFromAllUsers()
        {
            WritePrintout(_userDir, "mine");
            WritePrintout(_otherUserDir, "theirs");

            // Without the registry value only the logged-on user's folder is read.
            Assert.Equal(new[] { "mine" }, _service.LoadUnsentPrintouts(false, false).Select(x => x.Name));

            // A value of 1 under the machine key turns on loading from every listed user folder;
            // Dispose deletes it again.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ClientAppKey, "SendBatchesFromAllUsers", 1);

            Assert.Equal(new[] { "mine", "theirs" }, _service.LoadUnsentPrintouts(false, false).Select(x => x.Name));
        }

        /// <summary>
        /// Each case breaks the ini in a different way: no xml entry, no TotalPages, a listed tiff
        /// that does not exist, no sections at all, a non-numeric Count, and an IV that is not
        /// base64.
        /// </summary>
        [Theory]
        [InlineData("[Document]\nTotalPages=1\nName=bad\n")]
        [InlineData("[Document]\nName=bad\n[FileType4]\nFile0=bad.xml\n")]
        [InlineData("[Document]\nTotalPages=1\nName=bad\n[FileType4]\nFile0=bad.xml\n[FileType3]\nCount=1\nFile0=missing.tif\n")]
        [InlineData("this is not an ini file")]
        [InlineData("[Document]\nTotalPages=1\nName=bad\n[FileType4]\nFile0=bad.xml\n[FileType3]\nCount=two\n")]
        [InlineData("[Document]\nTotalPages=1\nName=bad\n[FileType4]\nFile0=bad.xml\n[Encryption]\nIV=not base64\n")]
        public void LoadUnsentPrintouts_FlagsCorruptPrintoutsAndLoadsTheRest(string iniText)
        {
            WritePrintout(_userDir, "bad", iniText);
            WritePrintout(_userDir, "good");

            var printouts = _service.LoadUnsentPrintouts(false, false);

            // The corrupt printout is still returned, in name order, so one bad ini does not stop
            // the good one from loading.
            Assert.Equal(new[] { "bad.ini", "good.ini" }, printouts.Select(x => x.IniFile.Name));
            Assert.True(printouts[0].IsCorrupt);
            Assert.IsType<CorruptPrintoutException>(printouts[0].CorruptPrintoutException);
            Assert.False(printouts[1].IsCorrupt);
        }

        [Fact]
        public void MoveToSentDirectory_MovesAllButTheLogToTodaysSentFolder()
        {
            WritePrintout(_userDir, "a");
            var printout = _service.LoadUnsentPrintouts(true, true).Single();

            _service.MoveToSentDirectory(printout);

            var sent = Path.Combine(_userDir, "Sent", _today);
            // Ordinal order puts "a.emf" before "a_1.tif" because '.' sorts before '_'.
            Assert.Equal(new[] { "a.emf", "a.ini", "a.xml", "a_1.tif", "a_2.tif" },
                Directory.GetFiles(sent).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal));
            // Unsent ends up empty while the log stays in the log folder, as the next line checks.
            Assert.Empty(Directory.GetFiles(Unsent(_userDir)));
            Assert.True(File.Exists(Path.Combine(_logDir, "a.log")));
        }

        [Fact]
        public void MoveToSentDirectory_SentPrintoutsAreNotLoadedAgain()
        {
            WritePrintout(_userDir, "a");
            // A printout in a folder below Unsent would be filed in a Sent folder below Unsent too.
            var subfolder = Unsent(_userDir, "sub");
            // Unsent(subfolder) gives Unsent/sub/Unsent, so this printout lives nested inside the
            // user's Unsent folder.
            Directory.CreateDirectory(Unsent(subfolder));
            WritePrintout(subfolder, "sub");

            foreach (var printout in _service.LoadUnsentPrintouts(false, false))
                _service.MoveToSentDirectory(printout);

            // Neither printout comes back, including the one whose Sent folder lies below Unsent.
            Assert.Empty(_service.LoadUnsentPrintouts(false, false));
        }

        [Fact]
        public void MoveToSentDirectory_FailedMoveNamesTheFileAndTheFolder()
        {
            WritePrintout(_userDir, "a");
            var printout = _service.LoadUnsentPrintouts(false, false).Single();
            var sent = Path.Combine(_userDir, "Sent", _today);
            // A folder where the ini file should go cannot be replaced by the file.
            Directory.CreateDirectory(Path.Combine(sent, "a.ini", "taken"));

            // The failed move surfaces as DiskAccessException, whose message must name both the
            // source file and the target folder.
            var ex = Assert.Throws<DiskAccessException>(() => _service.MoveToSentDirectory(printout));

            Assert.Contains(Unsent(_userDir, "a.ini"), ex.Message);
            Assert.Contains(sent, ex.Message);
        }

        [Fact]
        public void PurgeUnsentFolders_MovesWhatIsLeftToTodaysPurgeFolder()
        {
            WritePrintout(_userDir, "a");
            WritePrintout(_otherUserDir, "theirs");

            _service.PurgeUnsentFolders();

            var purged = Path.Combine(ApplicationConstants.VirtualPrinterDataDirectory, "PurgedUnsent", _today);
            Assert.True(File.Exists(Path.Combine(purged, "a.ini")));
            Assert.True(File.Exists(Path.Combine(purged, "a_2.tif")));
            Assert.Empty(Directory.GetFiles(Unsent(_userDir)));
            // Without the all-users value the other user's folder is untouched: its xml, two
            // tiffs, print file and ini, five files, with the log kept elsewhere.
            Assert.Equal(5, Directory.GetFiles(Unsent(_otherUserDir)).Length);
        }

        [Fact]
        public void PurgeUnsentFolders_PassesOverAUserWithoutUnsentFolder()
        {
            // With all users turned on, the purge must skip this user's missing Unsent folder and
            // still empty the other user's.
            Directory.Delete(Unsent(_userDir));
            WritePrintout(_otherUserDir, "theirs");
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ClientAppKey, "SendBatchesFromAllUsers", 1);

            _service.PurgeUnsentFolders();

            Assert.Empty(Directory.GetFiles(Unsent(_otherUserDir)));
        }

        [Fact]
        public void DeletePrintout_DeletesEveryFileOfThatPrintoutOnly()
        {
            WritePrintout(_userDir, "a");
            // "ab" shares the prefix "a", so the test shows deletion matches the printout's exact
            // name rather than a prefix.
            WritePrintout(_userDir, "ab");
            WritePrintout(_userDir, "b");

            _service.DeletePrintout(Unsent(_userDir, "a.ini"));

            var left = Directory.GetFiles(Unsent(_userDir)).Select(Path.GetFileName).ToList();
            Assert.DoesNotContain(left, x => x.StartsWith("a.") || x.StartsWith("a_"));
            // Ten files remain: five in Unsent for each of "ab" and "b".
            Assert.Equal(10, left.Count);
        }
    }
}
