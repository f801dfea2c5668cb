using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Classes;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Constants;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;
using Nini.Config;
using Nini.Ini;
using Texts = CytaRa.Incoming.VirtualPrinter.TransferApp.Resources.Texts;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services
{
    /// <summary>
    /// Reads printouts from each user's Unsent folder listed in dirs.ini, and moves them to dated
    /// Sent or PurgedUnsent folders. Every disk failure reaches callers as DiskAccessException.
    /// </summary>
    public class PrintoutsStorageService
    {
        #region IoC

        private const string UnsentFolderName = "Unsent";
        private const string SentFolderName = "Sent";
        private const string PurgedUnsentFolderName = "PurgedUnsent";

        #endregion

        /// <summary>
        /// Loads ALL printout files from disk - any and all files which has the extension .ini,
        /// directly in each Unsent folder.
        /// </summary>
        /// <returns></returns>
        public List<Printout> LoadUnsentPrintouts(bool loadPrintFiles, bool loadLogFiles)
        {
            try
            {
                var unsentFolders = GetUnsentFolders();

                // Printouts from all matched folders are joined in the order the folders appear in
                // dirs.ini.
                return unsentFolders
                    .SelectMany(unsentDir => LoadUnsentPrintouts(unsentDir, loadPrintFiles, loadLogFiles))
                    .ToList();
            }
            catch (IOException ex)
            {
                // All three exception types are wrapped the same way, naming the data directory
                // rather than the file that failed.
                throw new DiskAccessException(
                    string.Format(Texts.Printouts_UnableToLoadPrintouts,
                        ApplicationConstants.VirtualPrinterDataDirectory), ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new DiskAccessException(
                    string.Format(Texts.Printouts_UnableToLoadPrintouts,
                        ApplicationConstants.VirtualPrinterDataDirectory), ex);
            }
            catch (SecurityException ex)
            {
                throw new DiskAccessException(
                    string.Format(Texts.Printouts_UnableToLoadPrintouts,
                        ApplicationConstants.VirtualPrinterDataDirectory), ex);
            }
        }

        /// <summary>
        /// Login on the host computer where the TransferApp is installed. The login name
        /// is matched against the user directories listed in dirs.ini in the VirtualPrinterData directory.
        /// If such a directory is found, then go forth and look for unsent printouts in the Unsent
        /// subfolder.
        /// </summary>
        private List<DirectoryInfo> GetUnsentFolders()
        {
            var unsentFolders = new List<DirectoryInfo>();

            var username = WinLogonHelper.GetLoggedOnUsername();
            var allUsers = RegistryHelper.GetSendPrintoutsFromAllUsers();

            // Only use the current user to get printouts
            // unless the DWORD SendBatchesFromAllUsers is 1 in HKLM\Software\CytaRa Torralio\ClientApp
            var fileName = Path.Combine(ApplicationConstants.VirtualPrinterDataDirectory, "dirs.ini");
            // Without dirs.ini no folders are returned, so loading and purging find nothing.
            if (File.Exists(fileName))
            {

                IniConfigSource ini;
                // Encoding.Default is the system ANSI code page. StreamReader still honours a
                // byte-order mark if one is present.
                using (var sr = new StreamReader(fileName, Encoding.Default))
                    ini = new IniConfigSource(sr);

                foreach (IniConfig configSection in ini.Configs)
                {
                    var unsentConfigs = configSection.GetValues();

                    foreach (var unsentDir in unsentConfigs)
                    {
                        // Matches only the last segment of each configured path to the logged-on
                        // user, ignoring case. When allUsers is set, every listed directory is
                        // used. Section and key names in dirs.ini are ignored; only the values
                        // count.
                        if (allUsers || String.Compare(Path.GetFileName(unsentDir), username, true, CultureInfo.CurrentCulture) == 0)
                            unsentFolders.Add(new DirectoryInfo(Path.Combine(unsentDir, UnsentFolderName)));
                    }
                }
            }

            return unsentFolders;
        }

        private List<Printout> LoadUnsentPrintouts(DirectoryInfo unsentDir, bool loadPrintFiles, bool loadLogFiles)
        {
            // A configured user without an Unsent folder contributes no printouts.
            if (!unsentDir.Exists)
            {
                return new List<Printout>();
            }

            //get ini files; folders below Unsent, such as a Sent folder, are not read
            var iniFiles = unsentDir.GetFiles("*.ini", SearchOption.TopDirectoryOnly);

            //sort ini files by name
            Array.Sort(iniFiles, CompareFileInfo);

            //create and return printouts from ini files
            return iniFiles
                .Select(iniFile => LoadPrintout(iniFile, loadPrintFiles, loadLogFiles))
                .ToList();
        }


        /// <summary>
        /// One MD5 instance is reused for every file of this printout. ComputeHash starts fresh on
        /// each call, so hashes don't affect each other.
        /// </summary>
        private Printout LoadPrintout(FileInfo iniFile, bool loadPrintFiles, bool loadLogFiles)
        {
            //using one source to compute all MD5 hashes, 
            //this way the source needs to be initialized once
            using var md5Source = MD5.Create();

            //create printout object with empty ini file object
            //fill out the rest of the values as we read the ini file
            var printout = new Printout()
            {
                //initialize Printout values
                TotalPages = 0,
                IniFile = new Printout.File()
                {
                    Name = iniFile.Name,
                    FullName = iniFile.FullName,
                    Data = File.ReadAllBytes(iniFile.FullName),
                    Compressed = false,
                    Encrypted = false,
                    EncryptionDetails = null
                }
            };

            // Hashes the ini bytes before any parsing, so a printout flagged as corrupt still
            // carries its checksum and size.
            printout.IniFile.MD5 = md5Source.ComputeHash(printout.IniFile.Data);
            printout.IniFile.Size = printout.IniFile.Data.Length;

            // Only CorruptPrintoutException, and ArgumentException from a value that is not a whole
            // number, are turned into a flagged printout. IO and access errors escape to the public
            // LoadUnsentPrintouts, which wraps them for the whole load.
            try
            {
                //read the ini file
                var printoutConfigSource = ReadIniConfig(iniFile);

                //set printout dates
                printout.CreationTime = iniFile.CreationTime;

                //create variable that hold the EncryptionDetails if such a section is present in the ini file
                Printout.EncryptionDetails encryptionDetails = null;

                //fill out the rest of the printout file details while looping ini file sections
                foreach (IConfig section in printoutConfigSource.Configs)
                {
                    switch (section.Name)
                    {
                        case "Document":
                            LoadDocumentValues(printout, section);
                            break;

                        case "FileType1":
                            if (!loadPrintFiles)
                            { break; }
                            printout.PrintFiles = LoadFiles(section, iniFile.DirectoryName, md5Source);
                            break;

                        case "FileType3":
                            printout.TiffFiles = LoadFiles(section, iniFile.DirectoryName, md5Source);
                            break;

                        case "FileType4":
                            printout.XmlFile = LoadXmlFile(iniFile, section, md5Source);
                            break;

                        case "Encryption":
                            encryptionDetails = ExtractEncryptionDetails(section);
                            break;

                        case "LogFiles":
                            // The log folder comes from the LOG key in the Dirs section. Without
                            // it no log file is loaded.
                            if (loadLogFiles)
                                printout.LogFiles = LoadLogFiles(section, GetLogDirectory(printoutConfigSource), md5Source);
                            break;
                    }
                }

                //post load validation
                if (printout.XmlFile == null)
                {
                    // FileType4 is the one required section; a printout without an XML file is
                    // always flagged corrupt.
                    throw new CorruptPrintoutException("Xml file type (FileType4) was not found");
                }

                // Checked after the loop because the Encryption section may come before or after
                // FileType4 in the ini file.
                if (printout.XmlFile.Encrypted && encryptionDetails == null)
                {
                    throw new CorruptPrintoutException("Enryption details is missing");
                }

                //decorate xml file with encryption details if any
                printout.XmlFile.EncryptionDetails = encryptionDetails;

                foreach (var file in printout.TiffFiles.Where(x => x.Encrypted))
                {
                    file.EncryptionDetails = encryptionDetails;
                }

                foreach (var file in printout.PrintFiles.Where(x => x.Encrypted))
                {
                    file.EncryptionDetails = encryptionDetails;
                }

                foreach (var file in printout.LogFiles.Where(x => x.Encrypted))
                {
                    file.EncryptionDetails = encryptionDetails;
                }

                return printout;
            }
            catch (CorruptPrintoutException ex)
            {
                // The printout is returned instead of thrown, so one broken item does not stop the
                // rest of the list from loading. The ini data and MD5 were set before parsing, so
                // they are still available here.
                printout.IsCorrupt = true;
                printout.CorruptPrintoutException = ex;
                return printout;
            }
            catch (ArgumentException ex)
            {
                printout.IsCorrupt = true;
                printout.CorruptPrintoutException = new CorruptPrintoutException("Invalid config value", ex);
                return printout;
            }
        }

        /// <summary>
        /// Reads the .ini file, throws CorruptPrintoutException if the file could not be found og has a wrong format.
        /// </summary>
        /// <returns>The Nini.Config.IniConfigSource class, that can be used to access the inifile.</returns>
        private IniConfigSource ReadIniConfig(FileInfo iniFile)
        {
            //read the ini file using the default encoding
            //if the encoding is not known it will be guessed based on the byte-order mark.
            try
            {
                // OpenRead's stream is owned by the reader and closed with it.
                using (var sr = new StreamReader(iniFile.OpenRead(), Encoding.Default))
                    return new IniConfigSource(sr);
            }
            catch (IniException ex)
            {
                throw new CorruptPrintoutException("Cannot read ini file", ex);
            }
        }

        #region helpers

        /// <summary>
        ///     Compares the file info.
        /// </summary>
        private int CompareFileInfo(FileInfo a, FileInfo b)
        {
            return string.Compare(a.Name, b.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Loads values from ini file section Document. Throws CorruptPrintoutException if a value cannot be found
        /// or parsed to the correct type.
        /// </summary>
        private void LoadDocumentValues(Printout printout, IConfig cfg)
        {
            try
            {
                // JobID falls back to 0, but TotalPages has no default. A missing or non-numeric
                // TotalPages raises ArgumentException and marks the printout corrupt.
                printout.JobId = cfg.GetInt("JobID", 0);
                printout.TotalPages = cfg.GetInt("TotalPages");
                printout.Name = cfg.Get("Name");
            }
            catch (ArgumentException ex)
            {
                throw new CorruptPrintoutException("Missing config value", ex);
            }
        }

        /// <summary>
        /// Builds the XML file object containing meta data and the actual file content in bytes.
        /// </summary>
        private Printout.File LoadXmlFile(FileInfo iniFile, IConfig cfg, MD5 md5)
        {
            // Encryption is a flag value; Compressed and Encrypted are tested as separate bits, so
            // both can be set at once.
            var encryptionMode = (EncryptionMode)cfg.GetInt("Encryption", 0);
            // Path.GetFileName drops any folder in the ini value, so the XML is always looked up
            // beside the ini. Example: File0=D:\tmp\doc.xml resolves to <ini folder>\doc.xml.
            var xmlFileName = Path.GetFileName(cfg.Get("File0"));

            if (string.IsNullOrEmpty(xmlFileName))
            {
                throw new CorruptPrintoutException("Could not find XML filename");
            }

            if (iniFile.DirectoryName == null)
            {
                throw new CorruptPrintoutException("The .ini file directory name is null");
            }

            var xmlFilePath = Path.Combine(iniFile.DirectoryName, xmlFileName);

            if (!File.Exists(xmlFilePath))
            {
                throw new CorruptPrintoutException("The xml file " + xmlFilePath + " does not exist");
            }

            var data = File.ReadAllBytes(xmlFilePath);

            return new Printout.File()
            {
                Name = xmlFileName,
                FullName = xmlFilePath,
                Data = data,
                Compressed = encryptionMode.HasFlag(EncryptionMode.Compressed),
                Encrypted = encryptionMode.HasFlag(EncryptionMode.Encrypted),
                MD5 = md5.ComputeHash(data),
                Size = data.Length
            };
        }

        /// <summary>
        /// Loads files.
        /// </summary>
        private List<Printout.File> LoadFiles(IConfig cfg, string dir, MD5 md5)
        {
            // A missing or non-positive Count yields an empty list without reading any File
            // entries.
            var fileCount = cfg.GetInt("Count", 0);

            if (fileCount <= 0)
            {
                return new List<Printout.File>();
            }

            // One Encryption value for the section applies to every file listed in it.
            var encryptionMode = (EncryptionMode)cfg.GetInt("Encryption", 0);
            var files = new List<Printout.File>();

            for (var i = 0; i < fileCount; i++)
            {
                // Empty File{i} entries are skipped, so the list can be shorter than Count. A
                // named file that is missing marks the printout corrupt.
                var fileName = Path.GetFileName(cfg.Get($"File{i}", ""));

                if (!string.IsNullOrEmpty(fileName))
                {
                    var filePath = Path.Combine(dir, fileName);

                    if (!File.Exists(filePath))
                    {
                        throw new CorruptPrintoutException("Could not find file " + fileName);
                    }

                    var data = File.ReadAllBytes(filePath);

                    var file = new Printout.File()
                    {
                        Name = fileName,
                        FullName = filePath,
                        Data = data,
                        Compressed = encryptionMode.HasFlag(EncryptionMode.Compressed),
                        Encrypted = encryptionMode.HasFlag(EncryptionMode.Encrypted),
                        MD5 = md5.ComputeHash(data),
                        Size = data.Length
                    };

                    files.Add(file);
                }
            }

            return files;
        }


        private string GetLogDirectory(IniConfigSource iniCfgSrc)
        {
            IConfig dirsSection = null;
            foreach (IConfig section in iniCfgSrc.Configs)
            {
                if (section.Name == "Dirs")
                {
                    dirsSection = section;
                    break;
                }
            }

            if (dirsSection == null)
            {
                return null;
            }

            string logFileKey = dirsSection.GetKeys().FirstOrDefault(key => key == "LOG");

            if (string.IsNullOrEmpty(logFileKey))
            {
                return null;
            }

            return dirsSection.GetString(logFileKey);
        }


        private List<Printout.File> LoadLogFiles(IConfig cfg, string dir, MD5 md5)
        {
            if (string.IsNullOrEmpty(dir))
            {
                return new List<Printout.File>();
            }

            // Only the XConvert key is read, so at most one log file is returned.
            string logFileKey = cfg.GetKeys().FirstOrDefault(key => key == "XConvert");

            if (string.IsNullOrEmpty(logFileKey))
            {
                return new List<Printout.File>();
            }

            var logFileName = cfg.GetString(logFileKey);

            if (string.IsNullOrEmpty(logFileName))
            {
                return new List<Printout.File>();
            }

            // Find the actual file
            var logFilePath = Path.Combine(dir, Path.GetFileName(logFileName));

            // A missing log file is not treated as corruption; it just yields an empty list.
            if (!File.Exists(logFilePath))
            {
                return new List<Printout.File>();
            }

            var data = File.ReadAllBytes(logFilePath);

            var file = new Printout.File()
            {
                Name = logFileName,
                FullName = logFilePath,
                Data = data,
                Compressed = false,
                Encrypted = false,
                MD5 = md5.ComputeHash(data),
                Size = data.Length
            };

            return new List<Printout.File>() { file };
        }

        /// <summary>
        /// Extracts the encryption details. This information may not be present. Throws
        /// CorruptPrintoutException if a value is not valid base64.
        /// </summary>
        private Printout.EncryptionDetails ExtractEncryptionDetails(IConfig cfg)
        {
            // Missing keys become empty strings, and Convert.FromBase64String of an empty string
            // gives an empty array.
            try
            {
                return new Printout.EncryptionDetails()
                {
                    PublicEncryption = cfg.Get("PublicEncryption", ""),
                    SessionEncryption = cfg.Get("SessionEncryption", ""),
                    SessionIV = Convert.FromBase64String(cfg.Get("IV", "")),
                    SessionKey = Convert.FromBase64String(cfg.Get("SessionKey", "")),
                    PublicKey = Convert.FromBase64String(cfg.Get("PublicKey", ""))
                };
            }
            catch (FormatException ex)
            {
                throw new CorruptPrintoutException("Encryption details are not valid base64", ex);
            }
        }

        /// <summary>
        /// Moves printout files and directory to the Sent folder.
        /// </summary>
        public void MoveToSentDirectory(Printout printout)
        {
            // The ini file is expected directly in Unsent, so its folder's parent is the user
            // directory. Example: C:\Data\alice\Unsent\a.ini goes to
            // C:\Data\alice\Sent\2024-01-31\a.ini, beside Unsent.
            var unsentFolder = Directory.GetParent(Path.GetDirectoryName(printout.IniFile.FullName)).FullName;
            // Uses the local date, so there is one Sent folder per calendar day and moves made
            // after midnight go into the next day's folder.
            var sentFolder = Path.Combine(unsentFolder, SentFolderName, DateTime.Now.ToString("yyyy-MM-dd"));
            CreateDirectory(sentFolder);

            MoveFile(printout.IniFile.FullName, sentFolder);
            // Log files are not moved; only the ini, XML, print and TIFF files go to the Sent
            // folder.
            MoveFile(printout.XmlFile.FullName, sentFolder);

            foreach (var file in printout.PrintFiles)
            {
                MoveFile(file.FullName, sentFolder);
            }

            foreach (var file in printout.TiffFiles)
            {
                MoveFile(file.FullName, sentFolder);
            }
        }


        public void PurgeUnsentFolders()
        {
            // The purge folder is shared by all users under the data directory, so files of the
            // same name from different users overwrite each other on the same day.
            var purgeFolder = Path.Combine(ApplicationConstants.VirtualPrinterDataDirectory, PurgedUnsentFolderName);
            purgeFolder = Path.Combine(purgeFolder, DateTime.Now.ToString("yyyy-MM-dd"));
            CreateDirectory(purgeFolder);

            foreach (var unsentDir in GetUnsentFolders())
            {
                // A configured user without an Unsent folder has nothing to purge.
                if (!unsentDir.Exists)
                {
                    continue;
                }

                // GetFiles here reads only the top level of Unsent; files in subfolders stay where
                // they are.
                foreach (var file in unsentDir.GetFiles())
                {
                    MoveFile(file.FullName, purgeFolder);
                }
            }
        }

        /// <summary>
        /// Deletes all printout files from disk for the specified printout
        /// </summary>
        /// <param name="iniFileFullName"></param>
        public void DeletePrintout(string iniFileFullName)
        {
            // file base name
            var baseName = Path.GetFileNameWithoutExtension(iniFileFullName);

            // get dir path
            var dir = new DirectoryInfo(Path.GetDirectoryName(iniFileFullName));

            // files that start with the base name of a longer named printout in the same folder
            // belong to that printout, e.g. b10.xml to b10.ini and not to b1.ini
            var otherPrintouts = dir.EnumerateFiles(baseName + "*.ini")
                .Select(x => Path.GetFileNameWithoutExtension(x.Name))
                .Where(x => x.Length > baseName.Length)
                .ToList();

            // find and delete all files with same base name as the specified ini file
            foreach (var file in dir.EnumerateFiles(baseName + "*.*")
                .Where(x => !otherPrintouts.Any(other => x.Name.StartsWith(other, StringComparison.OrdinalIgnoreCase))))
            {
                DeleteFile(file.FullName);
            }
        }

        private void DeleteFile(string file)
        {
            // A null or empty path is ignored. File.Delete also does not fail for a file that is
            // already gone.
            if (String.IsNullOrEmpty(file))
            {
                return;
            }
            try
            {
                File.Delete(file);
            }
            catch (IOException ex)
            {
                throw new DiskAccessException(String.Format(Texts.Printouts_CannotDeleteFile, file), ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new DiskAccessException(String.Format(Texts.Printouts_CannotDeleteFile, file), ex);
            }
        }

        private void MoveFile(string srcFile, string dstDir)
        {
            // A missing source is skipped silently, so a printout whose files were partly moved
            // before can be moved again without error.
            if (String.IsNullOrEmpty(srcFile) || !File.Exists(srcFile))
            {
                return;
            }

            var dstFile = Path.Combine(dstDir, Path.GetFileName(srcFile));

            try
            {
                // FileInfo.MoveTo throws if the target already exists, so any file of the same
                // name in today's folder is deleted first and the newer file replaces it.
                // File.Delete does nothing when the target is absent.
                File.Delete(dstFile);
                new FileInfo(srcFile).MoveTo(dstFile);
            }
            catch (IOException ex)
            {
                throw new DiskAccessException(
                   string.Format(Texts.Printouts_CannotMoveFile,
                       srcFile, dstDir), ex);
            }
            catch (SecurityException ex)
            {
                throw new DiskAccessException(
                   string.Format(Texts.Printouts_CannotMoveFile,
                       srcFile, dstDir), ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new DiskAccessException(
                   string.Format(Texts.Printouts_CannotMoveFile,
                       srcFile, dstDir), ex);
            }
        }

        private void CreateDirectory(string path)
        {
            try
            {
                // Does nothing if the folder already exists, so repeated moves on the same day
                // reuse it.
                Directory.CreateDirectory(path);
            }
            catch (IOException ex)
            {
                throw new DiskAccessException(
                    string.Format(Texts.Printouts_CannotCreateDirectory, path),
                    ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new DiskAccessException(
                    string.Format(Texts.Printouts_CannotCreateDirectory, path),
                    ex);
            }
        }
        #endregion
    }
}
