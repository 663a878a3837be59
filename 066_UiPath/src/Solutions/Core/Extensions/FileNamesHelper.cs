/*
 * Accepts a file name only if it is non-empty and contains none of the listed characters; for
 * example, "a:b" is rejected.
 */
namespace UiPath.Solutions.Core.Extensions;

using System;

public static class FileNamesHelper
{
    public static readonly char[] InvalidCharacters = { '/', '\\', ':', '*', '?', '\"', '<', '>', '|' };

    public static bool IsValidFileName(string fileName)
    {
        return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(InvalidCharacters).Equals(-1);
    }
}
