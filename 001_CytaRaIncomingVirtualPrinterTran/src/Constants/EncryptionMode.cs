/*
 * Four modes: compressed, encrypted, both, or neither.
 */
namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Constants
{
    public enum EncryptionMode
    {
        NoEncryption,
        Compressed,
        Encrypted,
        CompressedAndEncrypted
    }
}
