using System;
using System.Collections.Generic;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Services.Exceptions;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Classes
{
    /// <summary>
    ///     Class Printout.
    /// </summary>
    public class Printout
    {
        /// <summary>
        ///     Gets or sets the XML file.
        /// </summary>
        /// <value>The XML file.</value>
        public File XmlFile { get; set; }

        /// <summary>
        ///     Gets or sets the ini file.
        /// </summary>
        /// <value>The ini file.</value>
        public File IniFile { get; set; }

        /// <summary>
        ///     Gets or sets the tiff files.
        /// </summary>
        /// <value>The tiff files.</value>
        // ReSharper disable once CollectionNeverUpdated.Global
        public List<File> TiffFiles { get; set; } = new List<File>();

        /// <summary>
        ///     Gets or sets the print files.
        /// </summary>
        /// <value>The print files.</value>
        public List<File> PrintFiles { get; set; } = new List<File>();

        /// <summary>
        ///     Gets or sets the log files.
        /// </summary>
        /// <value>The log files.</value>
        // ReSharper disable once CollectionNeverUpdated.Global
        public List<File> LogFiles { get; set; } = new List<File>();

        /// <summary>
        ///     Gets or sets the job identifier.
        /// </summary>
        /// <value>The job identifier.</value>
        public int JobId { get; set; }

        /// <summary>
        ///     Gets or sets the number of pages.
        /// </summary>
        /// <value>The number of pages.</value>
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public int TotalPages { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public DateTime CreationTime { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is corrupt.
        /// </summary>
        /// <value><c>true</c> if this instance is corrupt; otherwise, <c>false</c>.</value>
        public bool IsCorrupt { get; set; }

        /// <summary>
        ///     Gets or sets the corrupt exception that has occured when uploading this batch
        /// </summary>
        public CorruptPrintoutException CorruptPrintoutException { get; set; }

        /// <summary>
        ///     Get number of files
        /// </summary>
        /// <returns>number of files in concated lists + 2 instances (xml, ini)</returns>
        public int GetNumberOfFiles()
        {
            //2 hardcoded; XMLFile and IniFile 
            return 2 + TiffFiles.Count + PrintFiles.Count + LogFiles.Count;
        }

        /// <summary>
        ///     Class File.
        /// </summary>
        public class File
        {
            /// <summary>
            ///     Gets or sets the name.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            ///     Gets or sets the full name of the file. (To support older prints)
            /// </summary>
            /// <value>The full name.</value>
            // ReSharper disable once UnusedAutoPropertyAccessor.Global
            public string FullName { get; set; }

            /// <summary>
            ///     Gets or sets the data.
            /// </summary>
            /// <value>The data.</value>
            public byte[] Data
            {
                // ReSharper disable once UnusedMemberInSuper.Global
                get;set;
            }

            /// <summary>
            ///     Gets or sets the MD5.
            /// </summary>
            /// <value>The MD5.</value>
            // ReSharper disable once UnusedAutoPropertyAccessor.Global
            public byte[] MD5
            {
                // The checksum of the data, stored as given.
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets a value indicating whether this <see cref="File" /> is compressed.
            /// </summary>
            /// <value><c>true</c> if compressed; otherwise, <c>false</c>.</value>
            public bool Compressed
            {
                // Data holds the compressed bytes when this is true.
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets a value indicating whether this <see cref="File"/> is encrypted.
            /// </summary>
            public bool Encrypted
            {
                // When true, EncryptionDetails holds what is needed to decrypt Data.
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets the encryption details used to encrypt the file.
            /// </summary>
            public EncryptionDetails EncryptionDetails
            {
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets the original size.
            /// </summary>
            /// <value>The original size.</value>
            public int Size
            {
                // Size before any compression or encryption.
                get;
                set;
            }
        }

        /// <summary>
        ///     Class EncryptionDetails.
        /// </summary>
        public class EncryptionDetails
        {
            /// <summary>
            ///     Gets or sets the public encryption.
            /// </summary>
            public string PublicEncryption
            {
                // Name of the public-key method, stored as text.
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets the session encryption.
            /// </summary>
            public string SessionEncryption
            {
                // Name of the session cipher, stored as text.
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets the public key.
            /// </summary>
            public byte[] PublicKey
            {
                get;
                set;
            }

            /// <summary>
            ///     Gets or sets the session key.
            /// </summary>
            public byte[] SessionKey
            {
                // The session key used for the file data.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the session iv.
            /// </summary>
            public byte[] SessionIV
            {
                // The initialization vector that goes with the session key.
                get;
                set;
            }
        }
    }
}
