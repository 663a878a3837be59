using System;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// Provides SHA256 hash computation functionality.
/// </summary>
public static class SHA256Hash
{
    /// <summary>
    /// Computes the SHA256 hash of the specified content.
    /// </summary>
    /// <param name="content">The content to hash.</param>
    /// <returns>The SHA256 hash as a hexadecimal string.</returns>
    /// <exception cref="ArgumentNullException">Thrown when content is null.</exception>
    public static string Compute(string content)
    {
        // The hash covers the UTF-8 bytes, so the same text always gives the same digest.
        // Convert.ToHexString returns 64 uppercase hex characters.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(content))).ToString();
    }
}
