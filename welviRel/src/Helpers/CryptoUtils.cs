/*
 * Turns an encoded string back into text in three stages. First each character is mapped through a
 * substitution alphabet, then the result is read as hex and decoded as UTF-8, and last a repeating
 * key is subtracted from each character. The two alphabets and the key are themselves stored as
 * hex and pass through the same key subtraction before use.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace welviRel.Helpers
{
    public static class CryptoUtils
    {
        private static readonly string KeyHex = "533225582e6a3423743d73543933745e36322b6a70393678745e5b2c663239284b49";
        private const string Digital = "0123456789ABCDEF";

        private const string SourceHex = "c2836357" + "c28b62c2" + "9f6a5ac2" + "ac76c394" + "c2b6c29c" + "c297c399" + "c384";
        private const string TargetHex = "c2a6c297" + "c297c2bf" + "c297c399" + "7dc285" + "c395c284" + "c3acc285" + "7269c2ac" + "c2a8";

        public static string Decrypt(string code)
        {
            // The stages run in reverse of the wrapping: substitution, then hex decoding, then key
            // subtraction. Swapping them would feed non-hex characters to FromHexString.
            return Illuminate(FromHexString(IlluminateFromMe(code)));
        }

        private static string Illuminate(string s)
        {
            string dk = FromHexString(KeyHex);
            char[] cs = new char[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                // The modulo repeats the key when the text is longer than it. The char cast wraps
                // any negative difference into the high end of the char range instead of failing.
                cs[i] = (char)(s[i] - dk[i % dk.Length]);
            }
            return new string(cs);
        }

        private static string IlluminateFromMe(string s)
        {
            // Both alphabets are rebuilt on every call, and they are decoded by the same key
            // routine that Decrypt finishes with.
            var str1 = Illuminate(FromHexString(SourceHex));
            var str2 = Illuminate(FromHexString(TargetHex));
            var cs = new char[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                char ic = s[i];
                int index = str2.IndexOf(ic);
                // Every input character must occur in str2. An absent one gives an index of -1,
                // and str1[-1] throws.
                cs[i] = str1[index];
            }
            return new string(cs);
        }

        private static string FromHexString(string hex)
        {
            hex = hex.ToUpper();
            char[] chars = hex.ToCharArray();
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Example: "4A" gives 4*16 + 10 = 74. Length / 2 drops a final unpaired digit, and
                // a non-hex character counts as -1.
                int num = Digital.IndexOf(chars[2 * i]) * 16;
                num += Digital.IndexOf(chars[2 * i + 1]);
                bytes[i] = (byte)(num & 0xff);
            }

            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
    }
}
