using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galnefen.Localization
{
    /// <summary>
    /// Looks strings up by key in the loaded string table; a key the table lacks, or any key while
    /// no table is loaded, stands for itself. Arguments fill the string's {0}, {1}... slots.
    /// </summary>
    public static class Localizer
    {
        /// <summary>
        /// Localized strings by key for the current language; null while none is loaded.
        /// </summary>
        public static Dictionary<string, string> stringTable;

        public static Task<string> GetString(string key, params object[] args)
        {
            return Task.FromResult(Format(key, args));
        }

        internal static string Format(string key, object[] args)
        {
            if (key == null)
                return null;

            var text = stringTable != null && stringTable.TryGetValue(key, out var localized) ? localized : key;
            return args != null && args.Length > 0 ? string.Format(text, args) : text;
        }
    }
}
