/*
 * Formats and parses the two account-name forms, name@domain and domain\name, lowercasing both
 * parts when formatting. The Parse methods throw ArgumentException where the TryParse methods
 * return false, and both follow the same split-and-trim rule.
 */
using Abp.Extensions;
using System;
using System.Linq;
using UiPath.Orchestrator.Core.DirectoryService;

namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    public class ActiveDirectoryProtocol : IDirectoryProtocol
    {
        public string GetUserName(string domain, string name)
            => name.ToLowerInvariant() + '@' + domain.ToLowerInvariant();

        public string GetLoginName(string domain, string name)
            => domain.ToLowerInvariant() + '\\' + name.ToLowerInvariant();

        public (string, string) ParseUserName(string input)
            => ParseName(input, '@');

        public (string, string) ParseLoginName(string input)
            => ParseName(input, '\\');

        public bool TryParseUserName(string input, out string domain, out string name)
            => TryParseName(input, '@', out domain, out name);

        public bool TryParseLoginName(string input, out string domain, out string name)
            => TryParseName(input, '\\', out domain, out name);

        private static (string, string) ParseName(string input, char separator)
            => TryParseName(input, separator, out var domain, out var name)
                ? (domain, name)
                : throw new ArgumentException("Input string was not in a correct format.", nameof(input));

        private static bool TryParseName(string input, char separator, out string domain, out string name)
        {
            // Every part is trimmed, so " corp \ svc " parses as corp and svc; casing is kept as
            // typed, unlike in the formatting methods.
            var parts = input.Split(separator).Select(x => x.Trim()).ToArray();

            // Exactly one separator with text on both sides is required: "a@b@c" gives three parts
            // and "@b" has an empty part, so both are rejected.
            if (parts.Length != 2 || parts.Any(x => x.IsNullOrEmpty()))
            {
                domain = null;
                name = null;

                return false;
            }

            // User names put the domain after the separator and login names before it; any other
            // separator is handled like the backslash.
            switch (separator)
            {
                case '@':
                    domain = parts[1];
                    name = parts[0];
                    return true;

                case '\\':
                default:
                    domain = parts[0];
                    name = parts[1];

                    return true;
            }
        }
    }
}
