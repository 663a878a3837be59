/*
 * Compares two arrays as unordered collections. The same reference or two nulls are equal, and one
 * null or a length mismatch is not. Otherwise every element of the first must occur somewhere in
 * the second.
 */
using System;
using System.Linq;

namespace UiPath.Platform.FeatureFlags.ConfigMap.Helpers;

internal static class ArrayComparer
{
    internal static bool AreArraysEqualByValue<T>(T[] array1, T[] array2)
    {
        if (array1 == array2)
        {
            return true;
        }

        if (array1 == null)
        {
            return array2 == null;
        }

        if (array2 == null)
        {
            return false;
        }

        if (array1.Length != array2.Length)
        {
            return false;
        }

        // Occurrences are not counted: [a, a, b] and [a, b, b] have the same length, and each
        // element of the first is found in the second, so they compare equal.
        return array1.All(value => array2.Contains(value));
    }

    internal static bool AreArraysEqualByValue(string[] array1, string[] array2, StringComparer stringComparer)
    {
        if (array1 == array2)
        {
            return true;
        }

        if (array1 == null)
        {
            return array2 == null;
        }

        if (array2 == null)
        {
            return false;
        }

        if (array1.Length != array2.Length)
        {
            return false;
        }

        // Same test, but membership uses the given comparer, so a case-insensitive comparer lets
        // "A" match "a".
        return array1.All(value => array2.Contains(value, stringComparer));
    }
}
