// Stand-in for the maker's Transfer API contract, which cannot be had here: only the members that TransferApp calls.
using System.Security.Cryptography;
using System.Text;

namespace CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.ExceptionEncryption
{
    /// <summary>
    /// Encrypts exception logs with AES; the output is the IV followed by the cipher text.
    /// </summary>
    public static class ExceptionEncryptor
    {
        /// <summary>
        /// The stand-in's own key; the maker's service key cannot be had here.
        /// </summary>
        private static readonly byte[] _key =
            SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("CytaRa.TransferApi stand-in exception log"));

        public static byte[] EncryptStringToBytes(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var data = Encoding.UTF8.GetBytes(plainText);
                    var cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    var result = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(result, 0);
                    cipher.CopyTo(result, aes.IV.Length);
                    return result;
                }
            }
        }
    }
}
