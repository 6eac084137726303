/*
 * Converts between text and Base64, reading and writing the text as UTF-8 bytes.
 */
using System;
using System.Text;

namespace core.Common
{
    public class Base64
    {
        public static string EncodeBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string DecodeBase64(string base64)
        {
            // Malformed Base64 input throws FormatException from Convert.FromBase64String.
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
