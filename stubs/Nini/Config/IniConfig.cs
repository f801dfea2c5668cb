// Stand-in for the Nini library, which no registry serves: only the members that TransferApp calls.
using System;
using System.Globalization;
using System.Linq;
using IniParser.Model;

namespace Nini.Config
{
    /// <summary>
    /// One section of an INI file, read from the section that ini-parser parsed.
    /// </summary>
    public class IniConfig : IConfig
    {
        private readonly KeyDataCollection _keys;

        public IniConfig(string name, KeyDataCollection keys)
        {
            Name = name;
            _keys = keys;
        }

        public string Name { get; }

        public string[] GetKeys()
        {
            return _keys.Select(x => x.KeyName).ToArray();
        }

        public string[] GetValues()
        {
            return _keys.Select(x => x.Value).ToArray();
        }

        public string Get(string key)
        {
            return _keys.ContainsKey(key) ? _keys[key] : null;
        }

        public string Get(string key, string defaultValue)
        {
            return Get(key) ?? defaultValue;
        }

        public string GetString(string key)
        {
            return Get(key);
        }

        public int GetInt(string key)
        {
            var value = Get(key);
            if (value == null)
            {
                throw new ArgumentException("Value not found: " + key);
            }
            return ParseInt(key, value);
        }

        public int GetInt(string key, int defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : ParseInt(key, value);
        }

        private static int ParseInt(string key, string value)
        {
            if (!int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
            {
                throw new ArgumentException("Value is not a whole number: " + key);
            }
            return result;
        }
    }
}
