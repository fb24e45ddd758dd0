/*
 * Fills a bracketed placeholder in a string with an integer, optionally scaled by a format written
 * after a colon. The private overload finds the placeholder and its format, and without a format
 * the public one substitutes the plain "[t]" form.
 */
using System.Text.RegularExpressions;

namespace Dradavio
{
    internal static class StringFormat
    {
        /// <summary>
        /// Captures the text after a colon up to the final "]", e.g. "100." from "[dmg:100.]".
        /// </summary>
        private static readonly Regex ReplaceRegex = new Regex(@"(?<=:).*(?=\])");
        public static string Format(this string s, string t, int v)
        {
            if (!Format(s, t, out var r, out var f))
                return s.Replace($"[{t}]", v.ToString());

            var vStr = string.Empty;
            switch (f)
            {
                // Integer cases truncate: v = 2550 gives "25", while the "." and "f" cases keep
                // the fraction and give "25.5". Any other format text leaves vStr empty, so the
                // placeholder is removed.
                case "100" or "100i":
                    vStr = (v / 100).ToString();
                    break;
                case "1000" or "1000i":
                    vStr = (v / 1000).ToString();
                    break;
                case "10000" or "10000i":
                    vStr = (v / 10000).ToString();
                    break;
                case "100." or "100f":
                    vStr = (v / 100f).ToString();
                    break;
                case "1000." or "1000f":
                    vStr = (v / 1000f).ToString();
                    break;
                case "10000." or "10000f":
                    vStr = (v / 10000f).ToString();
                    break;
            }

            return s.Replace(r, vStr);
        }

        private static bool Format(string s, string t, out string replace, out string format)
        {
            replace = string.Empty;
            format  = string.Empty;

            // t goes into the pattern as written; the match is "[" plus t plus any non-"]"
            // characters plus "]".
            var m = new Regex($@"\[{t}[^\]]*\]").Match(s);
            if (m.Success == false || m.Value.Length == 0)
            {
                return false;
            }
            replace = m.Value;

            var match = ReplaceRegex.Match(replace);
            if (match.Value.Length > 0)
            {
                format = match.Value;
                return true;
            }

            return false;
        }
    }
}
