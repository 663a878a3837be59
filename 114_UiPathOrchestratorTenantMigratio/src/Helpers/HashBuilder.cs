/*
 * Collects values in order and turns them into one SHA-256 hex string: each non-null value is
 * JSON-serialized, encoded with the default encoding, joined and hashed. Append returns the
 * builder, so calls can be chained before ComputeHash.
 */
namespace UiPath.Orchestrator.TenantMigrations.Helpers;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

public class HashBuilder
{
    private readonly List<object> _valuesToBeHashed;

    public HashBuilder()
    {
        _valuesToBeHashed = new List<object>();
    }

    public HashBuilder Append(object valueToBeHashed)
    {
        _valuesToBeHashed.Add(valueToBeHashed);

        return this;
    }

    public string ComputeHash()
    {
        // With nothing appended the result is an empty string, not a hash of zero bytes.
        if (!_valuesToBeHashed.Any())
            return string.Empty;

        List<byte> allBytes = new ();

        foreach (object valueToBeHashed in _valuesToBeHashed)
            allBytes.AddRange(ConvertToBytes(valueToBeHashed));

        using SHA256 sha256 = SHA256.Create();

        // Bytes are written with "X" and no padding, so 10 becomes "A" and 171 becomes "AB".
        return sha256.ComputeHash(allBytes.ToArray()).Aggregate(new StringBuilder(), (builder, next) => 
            builder.Append(next.ToString("X", CultureInfo.InvariantCulture))).ToString();

        byte[] ConvertToBytes(object obj)
        {
            // A null adds no bytes, so appending null leaves the hash unchanged.
            if (obj == null)
                return Array.Empty<byte>();

            var objStr = JsonConvert.SerializeObject(obj);

            return Encoding.Default.GetBytes(objStr);
        }
    }
}
