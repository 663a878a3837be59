/*
 * Resolves which path identifies a change's item.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Helper extensions used for <see cref="IChange"/>.
    /// </summary>
    public static class IChangeExtensions
    {
        /// <summary>
        /// A null or empty OriginalItemPath falls back to LocalItemPath, so changes without an
        /// original path still yield one.
        /// </summary>
        public static string ResolveOriginalPath(this IChange change)
        {
            if (string.IsNullOrEmpty(change.OriginalItemPath))
            {
                return change.LocalItemPath;
            }

            return change.OriginalItemPath;
        }
    }
}
