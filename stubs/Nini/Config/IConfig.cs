// Stand-in for the Nini library, which no registry serves: only the members that TransferApp calls.
namespace Nini.Config
{
    /// <summary>
    /// One section of a configuration source and its keys.
    /// </summary>
    public interface IConfig
    {
        string Name { get; }

        string[] GetKeys();

        string[] GetValues();

        /// <summary>
        /// The value of the key, or null when the key is missing.
        /// </summary>
        string Get(string key);

        string Get(string key, string defaultValue);

        string GetString(string key);

        /// <summary>
        /// Throws ArgumentException when the key is missing or its value is not a whole number.
        /// </summary>
        int GetInt(string key);

        /// <summary>
        /// The default when the key is missing; ArgumentException when its value is not a whole
        /// number.
        /// </summary>
        int GetInt(string key, int defaultValue);
    }
}
