// Stand-in for the maker's Transfer API contract, which cannot be had here: only the members that TransferApp calls.
namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.SupportClasses
{
    /// <summary>
    /// One file sent to the service, with the MD5 of its data as loaded.
    /// </summary>
    public class FileDetails
    {
        public string Name { get; set; }
        public bool Compressed { get; set; }
        public bool Encrypted { get; set; }
        public byte[] Data { get; set; }
        public byte[] MD5 { get; set; }
        public EncryptionDetails EncryptionDetails { get; set; }
    }

    /// <summary>
    /// What the receiver needs to decrypt an encrypted file.
    /// </summary>
    public class EncryptionDetails
    {
        public string PublicEncryption { get; set; }
        public string SessionEncryption { get; set; }
        public byte[] PublicKey { get; set; }
        public byte[] SessionKey { get; set; }
        public byte[] SessionIV { get; set; }
    }
}
