using System;
using System.Runtime.CompilerServices;

namespace UiPath.ResourceBuilder.Models.Helpers.Extensions;

public static class ArrayExtensions
{
    [MethodImpl(MethodImplOptions.NoOptimization)]
    public static bool SecureCompare(this byte[] a, byte[] b)
    {
        // A length mismatch is folded into diff, so arrays that differ only in length still
        // compare unequal. The loop walks the whole shared length without an early exit.
        uint diff = (uint)a.Length ^ (uint)b.Length;
        for (int i = 0; i < a.Length && i < b.Length; i++)
            diff |= (uint)(a[i] ^ b[i]);

        return diff == 0;
    }

    /// <summary>
    /// Convenience generic method to make sure we don't have null errors <br/>
    /// when calling Array.Find
    /// </summary>
    public static T Find<T>(this T[] array, Predicate<T> match)
    {
        // A null array is treated as empty, so the result is default(T) rather than an exception.
        return Array.Find(array ?? Array.Empty<T>(), match);
    }
}
