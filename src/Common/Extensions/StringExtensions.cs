using System;

namespace RalveZo.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when the text parses as a GUID, e.g. "0f8fad5b-d9cb-469f-a165-70867728950e".
        /// </summary>
        public static bool IsGuidFormat(this string s)
        {
            return Guid.TryParse(s, out _);
        }
    }
}
