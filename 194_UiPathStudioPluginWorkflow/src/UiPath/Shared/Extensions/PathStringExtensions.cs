using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UiPath.Shared.Extensions
{
    /// <summary>
    /// The plug-in's checks of path texts (a workflow file's location).
    /// </summary>
    internal static class PathStringExtensions
    {
        /// <summary>
        /// The characters of the path that a path may not hold (Path.GetInvalidPathChars), each once,
        /// in the order they first appear; empty for a valid path.
        /// </summary>
        public static IEnumerable<char> GetInvalidPathCharacters(this string path)
        {
            var invalid = Path.GetInvalidPathChars();
            return path.Where(c => invalid.Contains(c)).Distinct();
        }
    }
}
