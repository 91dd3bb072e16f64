// Stand-in for the string helpers library (Telrevex.Util).
using System;

namespace Telrevex.Util
{
    public static class StringUtilities
    {
        public static bool Compare(string first, string second, bool ignoreCase)
        {
            return string.Compare(first, second, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
        }
    }
}
