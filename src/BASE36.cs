/*
 * Converts between non-negative numbers and base-36 strings whose digits are 0-9 then A-Z, valued
 * 0 to 35.
 */
using System;
using System.Text;

namespace EvvaRex
{
    internal class BASE36
    {
        private static readonly char[] _charArray = _charList.ToCharArray();
        private const string _charList = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static long Decode(string input)
        {
            long result = 0, pos = 0;

            // Reads right to left so pos is the power of 36 for the current digit: "1Z" gives 35*1
            // + 1*36 = 71, and empty input gives 0.
            for (int i = input.Length - 1; i >= 0; i--)
            {
                char c = input[i];

                var index = _charList.IndexOf(c);
                // Any character outside the list, lowercase letters included, makes the whole
                // decode return -1.
                if (index > -1)
                    result += (index * (long)Math.Pow(_charList.Length, pos));
                else
                    return -1;
                pos++;
            }

            return result;
        }

        public static string Encode(ulong input)
        {
            var builder = new StringBuilder();

            // Digits come out least significant first, hence the final reversal; the do-while
            // makes 0 encode as "0".
            do
            {
                builder.Append(_charArray[input % (ulong)_charList.Length]);
                input /= (ulong)_charList.Length;
            } while (input != 0);
            return Reverse(builder.ToString());
        }

        static string Reverse(string s)
        {
            var charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
    }
}
