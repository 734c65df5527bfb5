// Stand-in for the K12AnswerAdapter base-station library: its byte and text helpers (compare
// addresses, hex and text views of frames, the name shown on a keypad).
using System;
using System.Text;

namespace K12AnswerAdapter
{
    public static class Common
    {
        /// <summary>True when both arrays are non-null and hold the same bytes.</summary>
        public static bool CompareBytes(byte[] a, byte[] b)
        {
            if (a == null || b == null || a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>Upper-case hex of each byte, joined by the separator: "0A 1B".</summary>
        public static string ByteConvertToHexStr(byte[] data, char separator)
        {
            if (data == null || data.Length == 0)
                return string.Empty;
            var sb = new StringBuilder(data.Length * 3);
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                    sb.Append(separator);
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>The bytes read as text in the named encoding ("us-ascii", "utf-8", "gb2312").</summary>
        public static string ByteConvertToString(byte[] data, string encodingName)
        {
            if (data == null)
                return string.Empty;
            return Encoding.GetEncoding(encodingName).GetString(data);
        }

        /// <summary>
        /// The name as the keypad shows it. With toFullWidth, ASCII letters, digits and signs become
        /// their full-width forms (one keypad cell each); otherwise the name is kept as it is.
        /// </summary>
        public static string GetConvertFontName(string name, bool toFullWidth)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            if (!toFullWidth)
                return name;
            var chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] == ' ')
                    chars[i] = '\u3000';
                else if (chars[i] > ' ' && chars[i] < '\u007F')
                    chars[i] = (char)(chars[i] + 0xFEE0);
            }
            return new string(chars);
        }
    }
}
