using System.Threading.Tasks;

namespace Galnefen.Localization
{
    /// <summary>
    /// Gives the string for a key. The game loads no string table, so every key stands for
    /// itself; arguments fill the string's {0}, {1}... slots.
    /// </summary>
    public static class Localizer
    {
        public static Task<string> GetString(string key, params object[] args)
        {
            return Task.FromResult(Format(key, args));
        }

        internal static string Format(string key, object[] args)
        {
            return key != null && args != null && args.Length > 0 ? string.Format(key, args) : key;
        }
    }
}
