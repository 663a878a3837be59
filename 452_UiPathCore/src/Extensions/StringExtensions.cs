using System;
using UiPath.Core.Cryptography;

namespace UiPath.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Masks the specified text
        /// </summary>
        /// <param name="text">The text to be masked</param>
        /// <param name="maskPercentage">The percentage of characters that will be masked</param>
        public static string Mask(this string text, double maskPercentage = 0.2)
        {
            // Returns "***" followed by the last share of characters; for example "abcdefghij" at
            // 0.2 gives "***ij". Text too short for one masked character gives "***", and null
            // text throws.
            var textLength = text.Length;
            var maskedCharsCount = (int)(textLength * maskPercentage);
            var maskedStartingIndex = textLength - maskedCharsCount;

            return new string('*', 3) + text.Substring(maskedStartingIndex, maskedCharsCount);
        }

        /// <summary>
        /// Encrypts the string using the default Windows DP API encryption mechanism.
        /// Visit <see cref="IEncrypter{T}"/> for more information.
        /// </summary>
        /// <param name="plainText">The string to be protected.</param>
        /// <returns>The encrypted string.</returns>
        public static string Protect(this string plainText)
        {
            var i = Encrypter.Instance;
            return i.Protect(plainText);
        }

        /// <summary>
        /// Decrypts the string using the default Windows DP API encryption mechanism
        /// </summary>
        public static string Unprotect(this string encryptedText)
        {
            var i = Encrypter.Instance;
            return i.Unprotect(encryptedText);
        }

        /// <summary>
        /// Obfuscates the <paramref name="plainText" /> using Base64 and XOR bitwise operator.
        /// </summary>
        /// <param name="plainText">The plain text string.</param>
        /// <returns>An obfuscated version of the text.</returns>
        public static string Obfuscate(this string plainText)
        {
            // Each byte of the UTF-16 text is XORed with its index modulo 256 and the result is
            // Base64 encoded.
            var array = System.Text.Encoding.Unicode.GetBytes(plainText);

            for (int i = 0; i < array.Length; ++i)
            {
                byte tmp = (byte)(i % 256);
                array[i] = (byte)(array[i] ^ tmp);
            }

            return Convert.ToBase64String(array);
        }

        /// <summary>
        /// De-obfuscates the specified obfuscated text..
        /// </summary>
        /// <param name="obfuscated">The obfuscated text.</param>
        /// <returns>The de-obfuscated text.</returns>
        public static string Deobfuscate(this string obfuscated)
        {
            // Input that is not valid Base64 throws a FormatException.
            var array = Convert.FromBase64String(obfuscated);
            for (int i = 0; i < array.Length; ++i)
            {
                byte tmp = (byte)(i % 256);
                array[i] = (byte)(array[i] ^ tmp);
            }

            return System.Text.Encoding.Unicode.GetString(array);
        }
    }
}
