// Stand-in for the maker's Transfer API contract, which cannot be had here: only the members that TransferApp calls.
using System.Collections.Generic;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results.Enums;

namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results
{
    public class LoginResult
    {
        public List<Company> Companies { get; set; }
        public string UserCultureCode { get; set; }
        public bool UpdateRequired { get; set; }
        public string DownloadUpdateUri { get; set; }

        public class Company
        {
            public int OrgId { get; set; }
            public string Name { get; set; }
            public string OrgNo { get; set; }
            public bool? TransferPrintFiles { get; set; }
            public bool? TransferLogFiles { get; set; }
        }
    }

    public class CheckVersionResult
    {
        public bool UpdateRequired { get; set; }
        public string DownloadUpdateUri { get; set; }
    }

    /// <summary>
    /// Why a file was refused.
    /// </summary>
    public class TransferError
    {
        public TransferFileError Code { get; set; }
    }

    /// <summary>
    /// One stored file, as CompleteTransfer names it again.
    /// </summary>
    public class UploadedAttachmentDto
    {
        public int AttachmentClassId { get; set; }
        public int AttachmentNo { get; set; }
        public int DataLength { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string ObjectPath { get; set; }
    }

    public class BeginTransferResult
    {
        public TransferError Error { get; set; }
        public BeginTransferSuccess Success { get; set; }
    }

    public class BeginTransferSuccess
    {
        public UploadedAttachmentDto UploadedIniFile { get; set; }
        public string XmlFileObjectPath { get; set; }
        public string XmlFileName { get; set; }
        public int XmlDataLength { get; set; }
        public byte[] XmlMd5 { get; set; }
    }

    public class UploadAttachmentResult
    {
        public TransferError Error { get; set; }
        public UploadAttachmentSuccess Success { get; set; }
    }

    public class UploadAttachmentSuccess
    {
        public UploadedAttachmentDto UploadedAttachment { get; set; }
    }

    public class UploadAttachmentsResult
    {
        public TransferError Error { get; set; }
        public UploadAttachmentsSuccess Success { get; set; }
    }

    public class UploadAttachmentsSuccess
    {
        public List<UploadedAttachmentDto> UploadedAttachments { get; set; }
    }

    public class CompleteTransferResult
    {
        public bool Success { get; set; }
    }
}
