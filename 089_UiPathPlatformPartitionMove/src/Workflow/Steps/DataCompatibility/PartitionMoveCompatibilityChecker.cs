/*
 * Produces an order-independent fingerprint of a list of strings. The strings are sorted with the
 * default comparer, joined with ", ", hashed with SHA-256 over UTF-8 and written as 64 lowercase
 * hex characters. An empty list makes Aggregate throw InvalidOperationException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.DataCompatibility;

public static class PartitionMoveCompatibilityChecker
{
    public static string GetCompatibilityChecksum(IEnumerable<string> compatibilityList)
    {
        string text = compatibilityList.OrderBy((string s) => s).Aggregate((string v0, string v1) => v0 + ", " + v1);
        using SHA256 sHA = SHA256.Create();
        byte[] bytes = sHA.ComputeHash(Encoding.UTF8.GetBytes(text));
        StringBuilder stringBuilder = new StringBuilder();
        foreach (byte item in bytes.Select((byte c) => c))
        {
            stringBuilder.Append(item.ToString("x2"));
        }
        return stringBuilder.ToString();
    }
}
