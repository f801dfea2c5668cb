// Stand-in for the Nini library, which no registry serves: only the members that TransferApp calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IniParser.Exceptions;
using IniParser.Parser;
using Nini.Ini;

namespace Nini.Config
{
    /// <summary>
    /// The sections of INI text, in the order they appear. The parsing is done by ini-parser.
    /// </summary>
    public class IniConfigSource
    {
        /// <summary>
        /// Reads the whole text; text that is not INI throws IniException.
        /// </summary>
        public IniConfigSource(TextReader reader)
        {
            try
            {
                var data = new IniDataParser().Parse(reader.ReadToEnd());
                Configs = data.Sections.Select(x => (IConfig)new IniConfig(x.SectionName, x.Keys)).ToList();
            }
            catch (ParsingException ex)
            {
                throw new IniException(ex.Message, ex);
            }
        }

        public List<IConfig> Configs { get; }
    }
}
