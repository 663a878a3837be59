/*
 * String extensions that test a file path's extension without regard to case, plus a shortcut that
 * checks for the workflow extension.
 */
using System;
using System.IO;
using UiPath.NuGet;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Shared.Extensions
{
    public static class FilePathExtensions
    {
        public static bool HasExtension(this string filePath, string fileExtension)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            // Path.GetExtension keeps the leading dot, so the expected extension must include it:
            // "Main.XAML" yields ".XAML", which matches ".xaml" under the invariant,
            // case-insensitive comparison.
            return string.Compare(Path.GetExtension(filePath), fileExtension,
                       StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool HasWorkflowExtension(this string filePath)
        {
            return filePath.HasExtension(".xaml");
        }
    }
}
