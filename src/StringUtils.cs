/*
 * Static string helpers for several tasks: clock text with zero-padded fields, digit grouping,
 * joining, case-insensitive enum parsing, line-ending normalization, reversal, digit extraction
 * and query-string building. TimeToString relies on NormalizeNumber for padding.
 * ParseEnumOrDefault relies on TryParseEnum's name check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public static class StringUtils
{
    public class NegativeTimeException : System.Exception {
        public NegativeTimeException() { }
        public NegativeTimeException(string message) : base(message) { }
    }

    public static string TimeToString(int seconds, bool showHours = true, bool showMinutes = true)
        {
            if(seconds < 0)
            {
                throw new NegativeTimeException("getTimeText() negative time!");
            }
            var res = string.Empty;
            // Hours take whole 3600-second blocks and minutes the remainder: 3725 gives 1 h, 125
            // left, 2 min, 5 s, and so "01:02:05". Hours are subtracted even when hidden, so 3725
            // with showHours false gives "02:05".
            var hours = seconds / 3600;
            seconds -= hours * 3600;
            var mins = seconds / 60;
            seconds -= mins * 60;
            if(showHours)
            {
                res += NormalizeNumber(hours, 2) + ":";
            }
            if(showMinutes)
            {
                res += NormalizeNumber(mins, 2) + ":";
            }
            res += NormalizeNumber(seconds, 2);
            return res;
        }
        
        public static string NormalizeNumber(int value, int minLength = 2)
        {
            var res = string.Empty;
            // One zero is added for each power of ten the value is below, up to minLength-1 zeros.
            // With minLength 3, 7 gets two zeros, giving "007", while 123 gets none.
            int maxForEmptyChars = 10;
            for(int i = 1; i < minLength; i++)
            {
                if(value < maxForEmptyChars)
                {
                    res += "0";
                }
                maxForEmptyChars *= 10;
            }
            res += value;
            return res;
        }
        
        public static string FormatNumber(int value, int groupBy = 3, char separator = ' ')
        {
            var sb = new StringBuilder(value.ToString());
            // Separators are inserted from the right every groupBy characters. The loop stops
            // before digitsStart, so none lands after a minus sign. For -1234567, length 8,
            // insertions happen at 5 and then 2, giving "-1 234 567".
            int digitsStart = value < 0 ? 1 : 0;
            for(int i = sb.Length - groupBy; i > digitsStart; i -= groupBy)
            {
                sb.Insert(i, separator);
            }
            return sb.ToString();
        }

        public static string Join<T>(List<T> values, string separator)
        {
            var sb = new StringBuilder();
            for(int i = 0; i < values.Count; i++)
            {
                if(i > 0)
                {
                    sb.Append(separator);
                }
                // Each value is appended through its text form, separated only between elements.
                sb.Append(values[i]);
            }
            return sb.ToString();
        }

        public static string Join<T>(T[] values, string separator)
        {
            var sb = new StringBuilder();
            for(int i = 0; i < values.Length; i++)
            {
                if(i > 0)
                {
                    sb.Append(separator);
                }
                sb.Append(values[i]);
            }
            return sb.ToString();
        }

        public static T ParseEnum<T>(string value)
        {
            // Matches case-insensitively and throws when the name is unknown.
            return (T)System.Enum.Parse(typeof(T), value, true);
        }

        public static T ParseEnumOrDefault<T>(string value, T defValue = default(T))
        {
            T res;
            if(!TryParseEnum(value, out res))
            {
                res = defValue;
            }
            return res;
        }
        
        public static bool TryParseEnum<T>(string value, out T enumValue)
        {
            // Names are checked case-insensitively before parsing, so unknown names return false
            // instead of throwing. Numeric strings such as "1" are not names, so they are rejected
            // here.
            if(System.Array.Exists(System.Enum.GetNames(typeof(T)), name => string.Equals(name, value, System.StringComparison.OrdinalIgnoreCase)))
            {
                enumValue = (T)System.Enum.Parse(typeof(T), value, true);
                return true;
            }
            enumValue = default(T);
            return false;
        }
        
        public static string NormalizeLineBreaks(string str)
        {
            var sb = new StringBuilder(str);
            NormalizeLineBreaks(sb);
            return sb.ToString();
        }
        
        public static void NormalizeLineBreaks(StringBuilder sb)
        {
            // Order matters. CRLF collapses first so it is not doubled, then a lone CR becomes LF,
            // then every LF expands to CRLF. In "a\r\nb\rc\nd", all three breaks end up as "\r\n".
            sb.Replace("\r\n", "\n");
            sb.Replace("\r", "\n");
            sb.Replace("\n", "\r\n");
        }

        public static string Reverse(this string str)
        {
            var charArr = str.ToCharArray();
            // Reverses char by char.
            System.Array.Reverse(charArr);
            return new string(charArr);
        }

        /// <summary>
        /// Separators kept between digits and trimmed from both ends of the result.
        /// </summary>
        private static readonly char[] NUMBER_ADDITIONAL_CHARS = new char[] { ' ', ',', '.' };
        public static string ExtractNumbersChars(this string str)
        {
            var sb = new StringBuilder(str);
            // Walking backward means removing index i never shifts characters that are still to be
            // visited. Digits and characters that ArrayHelper.Exists finds in
            // NUMBER_ADDITIONAL_CHARS stay. So "Price: 1,200.50 $" becomes " 1,200.50 " and then
            // "1,200.50" after the trim.
            for(int i = sb.Length - 1; i >= 0; i--)
            {
                if(ArrayHelper.Exists(NUMBER_ADDITIONAL_CHARS, sb[i]))
                {
                    continue;
                }
                if(char.IsNumber(sb[i]))
                {
                    continue;
                }
                sb.Remove(i, 1);
            }
            return sb.ToString().Trim(NUMBER_ADDITIONAL_CHARS);
        }

        public static string BuildUriQuery<T>(this ICollection<KeyValuePair<string, T>> queryParameters, char keyValueSeparator = '=', char pairSeparator = '&')
        {
            if (queryParameters == null)
                throw new System.ArgumentNullException("queryParameters");

            if(queryParameters.Count == 0)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            foreach(var pair in queryParameters)
            {
                // A separator precedes every pair after the first. Keys and values are appended
                // unescaped, so {a:1, b:2} gives "a=1&b=2".
                if(sb.Length != 0)
                {
                    sb.Append(pairSeparator);
                }
                sb.Append(pair.Key);
                sb.Append(keyValueSeparator);
                sb.Append(pair.Value);
            }
            return sb.ToString();
        }
}
