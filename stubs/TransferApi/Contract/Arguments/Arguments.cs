// Stand-in for the maker's Transfer API contract, which cannot be had here: only the members that TransferApp calls.
using System;
using System.Collections.Generic;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.SupportClasses;

namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Arguments
{
    public class LoginArgument
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string TransferAppVersion { get; set; }
        public string VirtualPrinterVersion { get; set; }
    }

    public class CheckVersionArgument
    {
        public List<int> OrgIds { get; set; }
        public string TransferAppVersion { get; set; }
        public string VirtualPrinterVersion { get; set; }
    }

    public class UploadApplicationExceptionArgument
    {
        public UploadApplicationExceptionArgument(int? companyId, string exception)
        {
            CompanyId = companyId;
            Exception = exception;
        }

        public int? CompanyId { get; }
        public string Exception { get; }
    }

    public class BeginTransferArgument
    {
        public Guid TransferId { get; set; }
        public FileDetails XmlFile { get; set; }
        public FileDetails IniFile { get; set; }
        public int UserId { get; set; }
        public int OrgId { get; set; }
        public int TotalNumPages { get; set; }
    }

    public class UploadInvoiceImageAttachmentsArgument
    {
        public Guid TransferId { get; set; }
        public int OrgId { get; set; }
        public int UserId { get; set; }
        public string ClientCultureCode { get; set; }
        public List<FileDetails> TiffFiles { get; set; }
    }

    public class UploadEnhancedMetaFileArgument
    {
        public Guid TransferId { get; set; }
        public int OrgId { get; set; }
        public int UserId { get; set; }
        public FileDetails EnhancedMetaFile { get; set; }
    }

    public class UploadLogFileArgument
    {
        public Guid TransferId { get; set; }
        public int OrgId { get; set; }
        public int UserId { get; set; }
        public FileDetails LogFile { get; set; }
    }

    public class CompleteTransferArgument
    {
        public Guid TransferId { get; set; }
        public int SenderOrgId { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public DateTime PrintedAt { get; set; }
        public int NumPages { get; set; }
        public string VirtualPrinterVersion { get; set; }
        public string TransferAppVersion { get; set; }
        public XmlFile Xml { get; set; }
        public List<Attachment> Attachments { get; set; }

        public class XmlFile
        {
            public string ObjectPath { get; set; }
            public string FileName { get; set; }
            public int DataLength { get; set; }
            public byte[] Md5 { get; set; }
        }

        public class Attachment
        {
            public int AttachmentClassId { get; set; }
            public int AttachmentNo { get; set; }
            public int DataLength { get; set; }
            public string Description { get; set; }
            public string Name { get; set; }
            public string ObjectPath { get; set; }
        }
    }
}
