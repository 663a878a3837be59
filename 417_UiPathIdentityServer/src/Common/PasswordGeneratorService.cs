using System;
using System.Linq;
using System.Security.Cryptography;

namespace UiPath.IdentityServer.Common
{
    /// <summary>
    /// Random passwords and client secrets from a cryptographic generator.
    /// </summary>
    public static class PasswordGeneratorService
    {
        private const string Lower = "abcdefghijkmnopqrstuvwxyz";
        private const string Upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string Digits = "23456789";
        private const string Symbols = "!@#$%^&*-_=+?";

        /// <summary>
        /// A password of the given length with at least one lower-case letter, upper-case letter,
        /// digit and symbol when the length allows it, so it passes the identity password rules.
        /// </summary>
        public static string GenerateRandomPassword(int length)
        {
            var sets = new[] { Lower, Upper, Digits, Symbols };
            var all = string.Concat(sets);
            var chars = new char[length];
            for (var i = 0; i < length; i++)
            {
                var set = i < sets.Length ? sets[i] : all;
                chars[i] = set[RandomNumberGenerator.GetInt32(set.Length)];
            }

            return new string(chars.OrderBy(_ => RandomNumberGenerator.GetInt32(int.MaxValue)).ToArray());
        }
    }
}
