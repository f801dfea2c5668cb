// Stand-in for the maker's Transfer API client and its service, which cannot be had here: only the members
// that TransferApp calls. It does the service's work on this machine, in a folder of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Arguments;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results.Enums;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.SupportClasses;

namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Client
{
    /// <summary>
    /// Keeps each transfer's files under Transfers\&lt;transfer id&gt;, uploaded exception texts under
    /// Exceptions, and answers the version check from the installers in Updates, all in a folder
    /// under the local application data named after the service address.
    /// </summary>
    public class TransferApiClient
    {
        private const int MaxPages = 25;
        private const int XmlClassId = 1;
        private const int IniClassId = 2;
        private const int ImageClassId = 3;
        private const int PrintFileClassId = 4;
        private const int LogFileClassId = 5;

        private readonly string _storeDirectory;

        public TransferApiClient(string baseAddress)
        {
            var address = new Uri(baseAddress);
            _storeDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "CytaRa Torralio", "TransferApiStandIn", address.Host + "_" + address.Port);
        }

        /// <summary>
        /// Sign-in is a plain stand-in: every user gets one company named after the user.
        /// </summary>
        public Task<LoginResult> LoginAsync(LoginArgument argument)
        {
            return RunAsync(() =>
            {
                var update = FindUpdate(argument.TransferAppVersion);
                return new LoginResult
                {
                    Companies = new List<LoginResult.Company>
                    {
                        new LoginResult.Company
                        {
                            OrgId = 1,
                            Name = argument.UserName,
                            OrgNo = "1",
                            TransferPrintFiles = true,
                            TransferLogFiles = true
                        }
                    },
                    UpdateRequired = update != null,
                    DownloadUpdateUri = update
                };
            });
        }

        public Task<CheckVersionResult> CheckVersionAsync(CheckVersionArgument argument)
        {
            return RunAsync(() =>
            {
                var update = FindUpdate(argument.TransferAppVersion);
                return new CheckVersionResult { UpdateRequired = update != null, DownloadUpdateUri = update };
            });
        }

        public void UploadApplicationException(UploadApplicationExceptionArgument argument)
        {
            Run(() =>
            {
                var folder = Directory.CreateDirectory(Path.Combine(_storeDirectory, "Exceptions")).FullName;
                File.WriteAllText(Path.Combine(folder, $"{DateTime.Now:yyyy-MM-dd HH-mm-ss}_{Guid.NewGuid()}.txt"),
                    $"CompanyId: {argument.CompanyId}{Environment.NewLine}{argument.Exception}");
                return true;
            });
        }

        public Task<BeginTransferResult> BeginTransferAsync(BeginTransferArgument argument)
        {
            return RunAsync(() =>
            {
                if (argument.TotalNumPages > MaxPages)
                    return new BeginTransferResult { Error = new TransferError { Code = TransferFileError.PageLimitExceeded } };
                var error = CheckMd5(argument.XmlFile, argument.IniFile);
                if (error != null) return new BeginTransferResult { Error = error };

                var xml = Store(argument.TransferId, argument.XmlFile, XmlClassId, "Invoice xml");
                var ini = Store(argument.TransferId, argument.IniFile, IniClassId, "Printout ini");
                return new BeginTransferResult
                {
                    Success = new BeginTransferSuccess
                    {
                        UploadedIniFile = ini,
                        XmlFileObjectPath = xml.ObjectPath,
                        XmlFileName = xml.Name,
                        XmlDataLength = xml.DataLength,
                        XmlMd5 = argument.XmlFile.MD5
                    }
                };
            });
        }

        public Task<UploadAttachmentsResult> UploadInvoiceImageAttachmentsAsync(UploadInvoiceImageAttachmentsArgument argument)
        {
            return RunAsync(() =>
            {
                var error = CheckMd5(argument.TiffFiles.ToArray());
                if (error != null) return new UploadAttachmentsResult { Error = error };
                return new UploadAttachmentsResult
                {
                    Success = new UploadAttachmentsSuccess
                    {
                        UploadedAttachments = argument.TiffFiles
                            .Select(x => Store(argument.TransferId, x, ImageClassId, "Invoice image")).ToList()
                    }
                };
            });
        }

        public Task<UploadAttachmentResult> UploadPrintFileAsync(UploadEnhancedMetaFileArgument argument)
        {
            return RunAsync(() => UploadAttachment(argument.TransferId, argument.EnhancedMetaFile, PrintFileClassId, "Print file"));
        }

        public Task<UploadAttachmentResult> UploadLogFileAsync(UploadLogFileArgument argument)
        {
            return RunAsync(() => UploadAttachment(argument.TransferId, argument.LogFile, LogFileClassId, "Log file"));
        }

        /// <summary>
        /// Succeeds only when the xml and every attachment named are stored in this transfer with
        /// the lengths given; the transfer is then recorded as complete.
        /// </summary>
        public Task<CompleteTransferResult> CompleteTransferAsync(CompleteTransferArgument argument)
        {
            return RunAsync(() =>
            {
                var stored = IsStored(argument.TransferId, argument.Xml.ObjectPath, argument.Xml.DataLength) &&
                             argument.Attachments.All(x => IsStored(argument.TransferId, x.ObjectPath, x.DataLength));
                if (stored)
                {
                    File.WriteAllText(Path.Combine(TransferDirectory(argument.TransferId), "complete.txt"),
                        $"Name: {argument.Name}{Environment.NewLine}SenderOrgId: {argument.SenderOrgId}{Environment.NewLine}" +
                        $"UserId: {argument.UserId}{Environment.NewLine}NumPages: {argument.NumPages}{Environment.NewLine}" +
                        $"PrintedAt: {argument.PrintedAt:O}{Environment.NewLine}Attachments: {argument.Attachments.Count}");
                }
                return new CompleteTransferResult { Success = stored };
            });
        }

        private UploadAttachmentResult UploadAttachment(Guid transferId, FileDetails file, int classId, string description)
        {
            var error = CheckMd5(file);
            if (error != null) return new UploadAttachmentResult { Error = error };
            return new UploadAttachmentResult
            {
                Success = new UploadAttachmentSuccess { UploadedAttachment = Store(transferId, file, classId, description) }
            };
        }

        private static TransferError CheckMd5(params FileDetails[] files)
        {
            using (var md5 = MD5.Create())
            {
                return files.Any(x => x.MD5 == null || !md5.ComputeHash(x.Data).SequenceEqual(x.MD5))
                    ? new TransferError { Code = TransferFileError.CorruptMD5 }
                    : null;
            }
        }

        private UploadedAttachmentDto Store(Guid transferId, FileDetails file, int classId, string description)
        {
            var folder = Directory.CreateDirectory(TransferDirectory(transferId)).FullName;
            var name = Path.GetFileName(file.Name);
            File.WriteAllBytes(Path.Combine(folder, name), file.Data);
            return new UploadedAttachmentDto
            {
                AttachmentClassId = classId,
                AttachmentNo = Directory.GetFiles(folder).Length,
                DataLength = file.Data.Length,
                Description = description,
                Name = name,
                ObjectPath = $"Transfers/{transferId}/{name}"
            };
        }

        private bool IsStored(Guid transferId, string objectPath, int dataLength)
        {
            if (objectPath == null || !objectPath.StartsWith($"Transfers/{transferId}/")) return false;
            var file = new FileInfo(Path.Combine(TransferDirectory(transferId), Path.GetFileName(objectPath)));
            return file.Exists && file.Length == dataLength;
        }

        private string TransferDirectory(Guid transferId)
        {
            return Path.Combine(_storeDirectory, "Transfers", transferId.ToString());
        }

        /// <summary>
        /// The address of the newest installer in Updates, named by its version (for example
        /// 2.1.0.0.exe), when it is newer than the version given; otherwise null.
        /// </summary>
        private string FindUpdate(string currentVersion)
        {
            var folder = new DirectoryInfo(Path.Combine(_storeDirectory, "Updates"));
            if (!folder.Exists) return null;
            Version.TryParse(currentVersion ?? "", out var current);
            var newest = folder.GetFiles()
                .Select(x => new { File = x, Version = Version.TryParse(Path.GetFileNameWithoutExtension(x.Name), out var v) ? v : null })
                .Where(x => x.Version != null && (current == null || x.Version > current))
                .OrderByDescending(x => x.Version)
                .FirstOrDefault();
            return newest == null ? null : new Uri(newest.File.FullName).AbsoluteUri;
        }

        private static Task<T> RunAsync<T>(Func<T> work)
        {
            return Task.Run(() => Run(work));
        }

        /// <summary>
        /// A folder that cannot be used is this service being out of reach.
        /// </summary>
        private static T Run<T>(Func<T> work)
        {
            try
            {
                return work();
            }
            catch (IOException ex)
            {
                throw new TransferApiRequestException("The Transfer API could not handle the request", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new TransferApiRequestException("The Transfer API could not handle the request", ex);
            }
        }
    }
}
