using System.Collections.Generic;

namespace RalveZo.Common.Comparers
{
    /// <summary>
    /// Natural order: runs of digits compare by value and other runs ordinally, so "2" comes
    /// before "10" and "A9" before "A10". Null sorts first.
    /// </summary>
    public class AlphanumComparator : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null) return (x == null ? 0 : 1) - (y == null ? 0 : 1);

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                string a = NextRun(x, ref i);
                string b = NextRun(y, ref j);
                int result = char.IsDigit(a[0]) && char.IsDigit(b[0]) ? CompareNumbers(a, b) : string.CompareOrdinal(a, b);
                if (result != 0) return result;
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }

        private static string NextRun(string s, ref int index)
        {
            int start = index;
            bool isDigit = char.IsDigit(s[index]);
            while (index < s.Length && char.IsDigit(s[index]) == isDigit) index++;
            return s.Substring(start, index - start);
        }

        /// <summary>
        /// Compares digit runs of any length by value: leading zeros are dropped, then the longer
        /// run is the larger.
        /// </summary>
        private static int CompareNumbers(string a, string b)
        {
            a = a.TrimStart('0');
            b = b.TrimStart('0');
            return a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
        }
    }
}
