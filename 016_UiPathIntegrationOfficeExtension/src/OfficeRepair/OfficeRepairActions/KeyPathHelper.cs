/*
 * Reduces registry keys to a small set of parent paths to export as backups. It drops a parent
 * whose text already contains a collected path, and replaces a collected path that contains the
 * new parent.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal static class KeyPathHelper
    {
        public static IEnumerable<string> GetPathsToBackup(this IEnumerable<string> affectedKeys)
        {
            var parentKeys = new HashSet<string>();
            foreach (var key in affectedKeys)
            {
                var parentPath = GetOneLevelUpPath(key);
                var childKey = parentKeys.FirstOrDefault(x => parentPath.Contains(x));
                if (childKey == null)
                {
                    // Only the first collected path containing the new parent is replaced.
                    var parentKey = parentKeys.FirstOrDefault(x => x.Contains(parentPath));
                    if (parentKey != null)
                    {
                        parentKeys.Remove(parentKey);
                    }

                    parentKeys.Add(parentPath);
                }
            }

            return parentKeys;
        }

        private static string GetOneLevelUpPath(string affectedKey)
        {
            // Trailing backslashes are ignored when finding the last delimiter, so
            // HKEY_CLASSES_ROOT\TypeLib\{X}\ gives HKEY_CLASSES_ROOT\TypeLib.
            var lastDelimiterPosition = affectedKey.Trim(' ', '\\').LastIndexOf('\\');
            return affectedKey.Substring(0, lastDelimiterPosition);
        }
    }
}
