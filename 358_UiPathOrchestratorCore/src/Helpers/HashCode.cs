/*
 * Combines values into one hash by chaining Hash calls from Start, each step computing hash * 31
 * plus the value's own hash code.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Helpers;

public static class HashCode
{
    public const int Start = 17;

    public static int Hash<T>(this int hash, T obj)
    {
        var hashCode = EqualityComparer<T>.Default.GetHashCode(obj);
        
        return hash * 31 + hashCode;
    }
}
