// Stand-in for the maker's Transfer API contract, which cannot be had here: only the members that TransferApp calls.
namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results.Enums
{
    /// <summary>
    /// Why the service refused a file; 0 is no known reason.
    /// </summary>
    public enum TransferFileError
    {
        CorruptMD5 = 1,
        CorruptXml = 2,
        CorruptPdf = 3,
        PageLimitExceeded = 4
    }
}
