using System;
using System.Linq;

namespace RalveZo.Common.Utils
{
    public static class StringUtil
    {
        /// <summary>
        /// Steps the last run of letters or digits like an odometer and keeps everything around it:
        /// "009" gives "010", "A-008" gives "A-009", "z" gives "aa" and "prefix-zz-!@#$" gives
        /// "prefix-aaa-!@#$". A full digit run grows ("99" gives "100"). Only ASCII letters and
        /// digits count; text without any throws ArgumentException.
        /// </summary>
        public static string IncrementAlphanumString(string s)
        {
            if (!DoesStringHaveAnyAlphanumChars(s)) throw new ArgumentException("The string has no letter or digit to increment.", nameof(s));

            char[] chars = s.ToCharArray();
            int end = Array.FindLastIndex(chars, IsAsciiAlphanum);
            bool isDigitRun = char.IsDigit(chars[end]);
            int start = end;
            while (start > 0 && IsAsciiAlphanum(chars[start - 1]) && char.IsDigit(chars[start - 1]) == isDigitRun) start--;

            // Wrapped characters carry one place left; a carry out of the run adds a character.
            for (int i = end; i >= start; i--)
            {
                char c = chars[i];
                if (c == '9') chars[i] = '0';
                else if (c == 'z') chars[i] = 'a';
                else if (c == 'Z') chars[i] = 'A';
                else
                {
                    chars[i]++;
                    return new string(chars);
                }
            }
            char added = isDigitRun ? '1' : chars[start];
            return new string(chars).Insert(start, added.ToString());
        }

        /// <summary>
        /// Steps a string made only of A-Z: "Z" gives "AA" and "AAZZ" gives "ABAA". Any other
        /// character, or an empty string, throws ArgumentException.
        /// </summary>
        public static string IncrementStringOfCapitalLetters(string s)
        {
            if (string.IsNullOrEmpty(s) || s.Any(c => c < 'A' || c > 'Z')) throw new ArgumentException("Only a string of capital letters A-Z can be incremented.", nameof(s));
            return IncrementAlphanumString(s);
        }

        /// <summary>
        /// True when the text holds at least one ASCII letter or digit; accented letters, symbols,
        /// whitespace and null do not count.
        /// </summary>
        public static bool DoesStringHaveAnyAlphanumChars(string s)
        {
            return s != null && s.Any(IsAsciiAlphanum);
        }

        private static bool IsAsciiAlphanum(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }
    }
}
