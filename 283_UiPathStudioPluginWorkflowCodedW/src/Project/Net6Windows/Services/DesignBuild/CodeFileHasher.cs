/*
 * Produces an int fingerprint of source text that ignores the amount of whitespace. Null counts as
 * empty text, every run of whitespace becomes a single space, and the result is built from the
 * first four bytes of the text's SHA-256.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.DesignBuild;

internal static class CodeFileHasher
{
    public static int HashCodeFileContent(string fileContents)
    {
        if (fileContents == null)
        {
            fileContents = string.Empty;
        }

        // For example, "a\t\t b\n" and "a b " hash the same.
        fileContents = HashRegex.Value.Replace(fileContents, " ");
        var buffer = Encoding.UTF8.GetBytes(fileContents);
        using (var sha256 = SHA256.Create())
        {
            var hash = sha256.ComputeHash(buffer);

            // Combines the first four bytes little-endian; a high bit in hash[3] makes the result
            // negative.
            return hash[0] + (hash[1] << 8) + (hash[2] << 16) + (hash[3] << 24);
        }
    }

    public static readonly Lazy<Regex> HashRegex = new (() => new Regex(@"\s+", RegexOptions.Compiled));
}
