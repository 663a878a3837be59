/*
 * Treats two expressions as equal when their RawExpression strings are equal, and hashes only that
 * string, mixed with an FNV-style seed and prime.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

public sealed class UiPathExpressionEqualityComparer : IEqualityComparer<UiPathExpression>
{
    public bool Equals(UiPathExpression? x, UiPathExpression? y)
    {
        // A null expression equals one whose RawExpression is null.
        return x?.RawExpression == y?.RawExpression;
    }

    public int GetHashCode(UiPathExpression obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }

        int hash = unchecked((int)2166136261);
        unchecked
        {
            hash = (hash * 16777619) ^ (obj.RawExpression?.GetHashCode() ?? 0);
        }
        return hash;
    }
}
