using System;
using System.Collections.Generic;

namespace UiPath.Studio.Shared.Utilities
{
    /// <summary>Compares paths as the file system does: either slash, and no trailing one.</summary>
    public sealed class PathComparer : IEqualityComparer<string>
    {
        public static readonly PathComparer OrdinalIgnoreCase = new PathComparer(StringComparer.OrdinalIgnoreCase);

        private readonly StringComparer _comparer;

        private PathComparer(StringComparer comparer)
        {
            _comparer = comparer;
        }

        public bool Equals(string x, string y) => _comparer.Equals(Normalize(x), Normalize(y));

        public int GetHashCode(string path) => _comparer.GetHashCode(Normalize(path) ?? string.Empty);

        private static string Normalize(string path) => path?.Replace('\\', '/').TrimEnd('/');
    }
}
