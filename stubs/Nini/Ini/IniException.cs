// Stand-in for the Nini library, which no registry serves: only the members that TransferApp calls.
using System;

namespace Nini.Ini
{
    /// <summary>
    /// Thrown when the text read is not INI.
    /// </summary>
    public class IniException : Exception
    {
        public IniException(string message, Exception innerException) : base(message, innerException) { }
    }
}
