using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.ResourceBuilder.Helpers;

public static class GuidGenerator
{
    /// <summary>
    /// GUID built from the first 16 bytes of the SHA-256 hash of the input. Deterministic: same input always yields the same GUID.
    /// </summary>
    /// <param name="input">The input string to hash.</param>
    /// <returns>A Guid derived from the input.</returns>
    public static Guid From(string input) => From(Encoding.UTF8.GetBytes(input));

    public static Guid From(Guid input) => From(input.ToByteArray());

    /// <summary>
    /// Deterministic: equal bytes give an equal Guid, so ids stay stable across runs; empty input
    /// throws.
    /// </summary>
    public static Guid From(byte[] input)
    {
        if (input == null || input.Length < 1)
            throw new ArgumentException("Input cannot be null or empty.", nameof(input));

        var hash = SHA256.HashData(input);

        var temp = new byte[16];
        // Only 16 of the 32 hash bytes fit a Guid; the rest are dropped.
        Array.Copy(hash, temp, 16);

        return new Guid(temp);
    }
}
