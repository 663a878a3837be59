using System;
using System.IO;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// Checks of values that activities and the coded-workflow API are given; each failure throws with the
    /// caller's message.
    /// </summary>
    internal static class ValidationExtensions
    {
        public static T ValidateNotNullOrThrow<T>(this T value, string errorMessage)
        {
            if (value == null)
                throw new ArgumentNullException(null, errorMessage);
            return value;
        }

        public static string ValidateNotNullOrEmptyOrThrow(this string value, string errorMessage)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException(errorMessage);
            return value;
        }

        /// <summary>A value of one or more (a 1-based position); zero and below throw.</summary>
        public static int ValidatePositiveIntegerOrThrow(this int value, string errorMessage)
        {
            if (value <= 0)
                throw new ArgumentException(errorMessage);
            return value;
        }
    }

    internal static class PathExtensions
    {
        /// <summary>A path with text and none of the characters that paths may not hold on this system.</summary>
        public static bool IsPathValid(this string path)
            => !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;

        /// <summary>
        /// The full path of <paramref name="path"/>. An empty path throws with <paramref name="emptyPathMessage"/>
        /// (unless <paramref name="allowEmpty"/>: then it comes back as it is), a path that is not valid
        /// with <paramref name="invalidCharactersMessage"/>, a folder that doesn't exist with
        /// <paramref name="folderNotFoundMessage"/>, and, when <paramref name="checkFileExists"/>, a file
        /// that doesn't exist with <paramref name="fileNotFoundMessage"/>. With <paramref name="allowNonExistentPath"/>
        /// the folder need not exist; a non-empty <paramref name="validExtensions"/> (extensions split by ';' or ',')
        /// refuses a file of another extension with <paramref name="invalidCharactersMessage"/>.
        /// </summary>
        public static string GetValidAbsolutePath(this string path, string emptyPathMessage, string folderNotFoundMessage,
            string invalidCharactersMessage, string fileNotFoundMessage = null, bool checkFileExists = false, bool allowEmpty = false,
            bool allowNonExistentPath = false, string validExtensions = null)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                if (allowEmpty)
                    return path;
                throw new ArgumentException(emptyPathMessage);
            }

            string fullPath;
            try
            {
                fullPath = Path.GetFullPath(path);
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
            {
                throw new ArgumentException(invalidCharactersMessage, e);
            }

            if (!string.IsNullOrEmpty(validExtensions)
                && Array.FindIndex(validExtensions.Split(';', ','), e => string.Equals(e.Trim(), Path.GetExtension(fullPath), StringComparison.OrdinalIgnoreCase)) < 0)
                throw new ArgumentException(invalidCharactersMessage);
            if (!allowNonExistentPath && !Directory.Exists(Path.GetDirectoryName(fullPath)))
                throw new DirectoryNotFoundException(folderNotFoundMessage);
            if (checkFileExists && !File.Exists(fullPath))
                throw new FileNotFoundException(fileNotFoundMessage, fullPath);
            return fullPath;
        }
    }
}
