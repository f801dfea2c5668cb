/*
 * Uploads one printout to the transfer API as a single transfer: a begin call with the XML and INI
 * files, tiff images in batches, print files, log files, then a complete call that lists the
 * uploaded attachments. All requests of one printout share a freshly made transfer id plus the
 * user and organisation ids held by the instance. The caller's callback runs after each step so it
 * can count progress. An exception leaving SendPrintoutAsync is a TransferException whose message
 * and type are chosen by the two mapping methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Client;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Arguments;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results.Enums;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.SupportClasses;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Classes;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Resources;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using File = CytaRa.Incoming.VirtualPrinter.TransferApp.Classes.Printout.File;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Services
{
    public class TransferService
    {
        /// <summary>
        /// User and organisation ids given at construction and sent with every API request this
        /// instance makes.
        /// </summary>
        private readonly int _userId;
        private readonly int _orgId;
        private readonly string _vpVersion;
        private readonly string _taVersion;

        /// <summary>
        /// Versions are read once here; either stays null when its helper returns null, and that
        /// null goes to CompleteTransfer as is.
        /// </summary>
        public TransferService(int userId, int orgId)
        {
            _userId = userId;
            _orgId = orgId;
            _vpVersion = VersionHelper.GetVirtualPrinterVersion()?.ToString();
            _taVersion = VersionHelper.GetTransferAppVersion()?.ToString();
        }

        /// <summary>
        /// Sends a printout with its tiffs, prints and log.
        /// </summary>
        public async Task SendPrintoutAsync(Printout printout, Action onFileSent)
        {
            // Steps run in order, each awaited before the next, because the complete call needs
            // the begin result and the gathered attachment list. onFileSent runs once after begin,
            // once per tiff, print and log file, and once at the end, so 60 tiffs, 2 prints and 1
            // log give 65 calls.
            try
            {
                //create transferId for this transfer
                var transferId = Guid.NewGuid();
                
                //keep track of all uploaded attachments
                List<UploadedAttachmentDto> uploadedAttachments = new List<UploadedAttachmentDto>();

                //BeginTransfer...
                var btRslt = await BeginTransferPrintoutAsync(transferId, printout).ConfigureAwait(false);
                // A begin failure stops the transfer before any upload; its error code becomes the
                // TransferFileException code.
                if(btRslt.Error != null) throw new TransferFileException($"BeginTransfer of printout {printout.XmlFile.Name} failed", btRslt.Error.Code);
                
                // The INI file is uploaded by the begin call and listed as an attachment; the XML
                // is not listed and reaches CompleteTransfer through btRslt instead.
                uploadedAttachments.Add(btRslt.Success.UploadedIniFile);
                onFileSent();

                //upload tiffs in batches
                foreach (var tiffList in printout.TiffFiles.Split(25))
                {
                    // Each batch is one request; a failed batch aborts the whole transfer, and the
                    // message names every tiff in that batch.
                    var iRslt = await UploadInvoiceImageAttachmentsAsync(transferId, tiffList).ConfigureAwait(false);
                    if(iRslt.Error != null)
                    {
                        var tiffNames = string.Join(",", tiffList.Select(x => x.Name));
                        throw new TransferFileException($"UploadInvoiceImageAttachment of attachment/s {tiffNames} for printout {printout.XmlFile.Name} failed", iRslt.Error.Code);
                    }
                    // Progress is reported per tiff, and only after its whole batch succeeded.
                    foreach (var tiff in tiffList) {
                        onFileSent();
                    }

                    uploadedAttachments.AddRange(iRslt.Success.UploadedAttachments);
                }

                foreach (var enhancedMetaFile in printout.PrintFiles)
                {
                    // Unlike tiffs, a failed print upload does not stop the transfer: the file is
                    // left out of the attachment list but still counted.
                    var upRslt = await UploadEnhancedMetaFileAsync(transferId, enhancedMetaFile).ConfigureAwait(false);
                    if (upRslt.Success != null) 
                        uploadedAttachments.Add(upRslt.Success.UploadedAttachment);
                    onFileSent();
                }

                foreach (var logFile in printout.LogFiles)
                {
                    // Log uploads follow the same rule: a result without Success is skipped, not
                    // thrown.
                    var ulRslt = await UploadLogFileAsync(transferId, logFile).ConfigureAwait(false);
                    if (ulRslt.Success != null)
                        uploadedAttachments.Add(ulRslt.Success.UploadedAttachment);
                    onFileSent();
                }

                //finalize transfer
                var ctRslt = await CompleteTransferPrintoutAsync(transferId, printout, btRslt, uploadedAttachments).ConfigureAwait(false);
                // CompleteTransfer reports only a flag, so its failure uses error code 0, which
                // then goes through the mapping methods like any other code.
                if(!ctRslt.Success) throw new TransferFileException($"CompleteTransfer of printout {printout.XmlFile.Name} with TransferId {transferId} failed",0);
                
                onFileSent();
            }
            catch (TransferFileException e)
            {
                // File errors are mapped to a user text and type; the caught exception is kept as
                // the inner exception.
                throw new TransferException(GetTransferFileExceptionText(printout,e.Error), e, GetTransferFileExceptionType(e.Error));
            }
            catch (TransferApiRequestException e)
            {
                // Request and timeout failures of the API client both become communication errors
                // with the same text.
                throw new TransferException(Texts.Global_UnableToContactCytaRa, e, TransferExceptionType.CommunicationError);
            }
            catch (TransferApiTimeoutException e)
            {
                throw new TransferException(Texts.Global_UnableToContactCytaRa, e, TransferExceptionType.CommunicationError);
            }
            catch (Exception e)
            {
                // Anything not caught above becomes an internal error with the generic transfer
                // text.
                throw new TransferException(Texts.Transfer_UnableToTransferPrintouts, e, TransferExceptionType.InternalError);
            }
        }

        private string GetTransferFileExceptionText(Printout printout, TransferFileError error)
        {
            // The three corruption codes share one text, PageLimitExceeded names the printout, and
            // any other code gets the generic transfer text.
            switch (error)
            {
                case TransferFileError.CorruptMD5:
                case TransferFileError.CorruptXml:
                case TransferFileError.CorruptPdf:
                    return Texts.Transfer_CorruptFileDetected;
                case TransferFileError.PageLimitExceeded:
                    return String.Format(Texts.Transfer_PrintoutContainsTooManyPages, printout.Name);
            }
            return Texts.Transfer_UnableToTransferPrintouts;
        }

        private TransferExceptionType GetTransferFileExceptionType(TransferFileError error)
        {
            // Only the corruption codes get their own type; PageLimitExceeded and all other codes
            // fall to Undefined.
            switch (error)
            {
                case TransferFileError.CorruptMD5:
                case TransferFileError.CorruptXml:
                case TransferFileError.CorruptPdf:
                    return TransferExceptionType.CorruptFile;
            }
            return TransferExceptionType.Undefined;
        }

        private Task<BeginTransferResult> BeginTransferPrintoutAsync(Guid transferId, Printout printout)
        {
            // The begin call carries the XML and INI contents and the page total of the whole
            // printout.
            var args = new BeginTransferArgument
            {
                TransferId = transferId,
                XmlFile = CreateFileDetails(printout.XmlFile),
                IniFile = CreateFileDetails(printout.IniFile),
                UserId = _userId,
                OrgId = _orgId,
                TotalNumPages = printout.TotalPages
            };

            return App.ApiClient.BeginTransferAsync(args);
        }

        private Task<UploadAttachmentResult> UploadEnhancedMetaFileAsync(Guid transferId, File enhancedMetaFile)
        {
            var args = new UploadEnhancedMetaFileArgument
            {
                TransferId = transferId,
                OrgId = _orgId,
                UserId = _userId,
                EnhancedMetaFile = CreateFileDetails(enhancedMetaFile)
            };

            return App.ApiClient.UploadPrintFileAsync(args);
        }

        private Task<UploadAttachmentResult> UploadLogFileAsync(Guid transferId, File logFile)
        {
            var args = new UploadLogFileArgument
            {
                TransferId = transferId,
                OrgId = _orgId,
                UserId = _userId,
                LogFile = CreateFileDetails(logFile),
            };

            return App.ApiClient.UploadLogFileAsync(args);
        }

        private Task<UploadAttachmentsResult> UploadInvoiceImageAttachmentsAsync(Guid transferId, List<File> tiffFiles)
        {
            // All tiffs of the batch go in one argument, sent with the current UI culture name
            // such as en-US.
            var fileDetails = tiffFiles.Select(CreateFileDetails).ToList();

            var args = new UploadInvoiceImageAttachmentsArgument
            {
                TransferId = transferId,
                OrgId = _orgId,
                UserId = _userId,
                ClientCultureCode = System.Globalization.CultureInfo.CurrentUICulture.Name,
                TiffFiles = fileDetails
            };

            return App.ApiClient.UploadInvoiceImageAttachmentsAsync(args);
        }

        private Task<CompleteTransferResult> CompleteTransferPrintoutAsync(Guid transferId, Printout printout, BeginTransferResult btRslt, List<UploadedAttachmentDto> uploadedAttachments)
        {
            // XML location, name, length and MD5 come from the begin result; each uploaded
            // attachment is copied field by field into the argument's own Attachment type.
            var args = new CompleteTransferArgument()
            {
                TransferId = transferId,
                SenderOrgId = _orgId,
                UserId = _userId,
                Name = printout.Name,
                PrintedAt = printout.CreationTime,
                NumPages = printout.TotalPages,
                VirtualPrinterVersion = _vpVersion,
                TransferAppVersion = _taVersion,

                Xml = new CompleteTransferArgument.XmlFile()
                {
                    ObjectPath = btRslt.Success.XmlFileObjectPath,
                    FileName = btRslt.Success.XmlFileName,
                    DataLength = btRslt.Success.XmlDataLength,
                    Md5 = btRslt.Success.XmlMd5
                },

                Attachments = uploadedAttachments.Select(a => new CompleteTransferArgument.Attachment()
                {
                    AttachmentClassId = a.AttachmentClassId,
                    AttachmentNo = a.AttachmentNo,
                    DataLength = a.DataLength,
                    Description = a.Description,
                    Name = a.Name,
                    ObjectPath = a.ObjectPath
                }).ToList()
            };

            return App.ApiClient.CompleteTransferAsync(args);
        }

        private FileDetails CreateFileDetails(File file)
        {
            // Encryption details stay null when the file has none; otherwise their five fields are
            // copied into a new EncryptionDetails.
            return new FileDetails()
            {
                Name = file.Name,
                Compressed = file.Compressed,
                Encrypted = file.Encrypted,
                Data = file.Data,
                MD5 = file.MD5,
                EncryptionDetails = file.EncryptionDetails == null ? null : new EncryptionDetails()
                {
                    PublicEncryption = file.EncryptionDetails.PublicEncryption,
                    PublicKey = file.EncryptionDetails.PublicKey,
                    SessionEncryption = file.EncryptionDetails.SessionEncryption,
                    SessionIV = file.EncryptionDetails.SessionIV,
                    SessionKey = file.EncryptionDetails.SessionKey
                }
            };
        }
    }
}
