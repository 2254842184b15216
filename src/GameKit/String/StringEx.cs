/*
 * Text helpers: UnEscape copies a string in one pass and replaces a backslash together with the
 * character after it, and BytesToString divides a byte count by 1024 until it fits a unit.
 */
using System.Text;

namespace GameKit.String
{
    public static class StringEx
    {
        /// <summary>
        /// Turns the escapes \n, \t, \" and \\ into their characters; other backslashes stay.
        /// </summary>
        public static string UnEscape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                // A backslash as the last character has nothing to escape and is copied as is.
                if (c != '\\' || i + 1 == text.Length)
                {
                    result.Append(c);
                    continue;
                }

                var next = text[++i];
                switch (next)
                {
                    case 'n': result.Append('\n'); break;
                    case 't': result.Append('\t'); break;
                    case '"':
                    case '\\': result.Append(next); break;
                    // An unknown escape keeps both characters, so a\qb comes out unchanged.
                    default: result.Append(c).Append(next); break;
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// E.g. 1536 gives "1.5 KB".
        /// </summary>
        public static string BytesToString(this ulong bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = bytes;
            var unit = 0;
            // Stops at TB, so larger counts show as thousands of TB; 2^50 bytes gives "1024 TB".
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }

            // At most one decimal is shown, so 1000 bytes gives "1000 B" and 1048576 gives "1 MB".
            return string.Format("{0:0.#} {1}", value, units[unit]);
        }

        public static string BytesToString(this long bytes)
        {
            return ((ulong)bytes).BytesToString();
        }
    }
}
