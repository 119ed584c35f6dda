// Stand-in for the Brevity library, which no package registry serves: only the FormatWith
// extension that galneLin.SecurityServer calls, formatting for real with string.Format.
using System.Globalization;

namespace Brevity
{
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
