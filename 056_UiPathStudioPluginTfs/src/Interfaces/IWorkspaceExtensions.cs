/*
 * Indexes a workspace's local versions by lower-cased local path, so lookups can match paths
 * without regard to letter case.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    public static class IWorkspaceExtensions
    {
        public static Dictionary<string, LocalVersion> GetLocalVersionsDictionary(this IWorkspace workspace, ItemSpec[] items)
        {
            // Flattens the per-spec result arrays, skips entries without a local item, and keeps
            // the first entry for each path. A null result from GetLocalVersions yields an empty
            // dictionary.
            return workspace.GetLocalVersions(items, false)?.SelectMany(s => s)
                ?.Where(v => v.Item != null)
                ?.GroupBy(v => v.Item)
                ?.Select(g => g.First())
                ?.ToDictionary(v => NormalizePath(v.Item), r => r) ?? new Dictionary<string, LocalVersion>();
        }

        /// <summary>
        /// Keys must be built with this same lowering so that lookups match.
        /// </summary>
        public static string NormalizePath(this string path)
        {
            return path?.ToLowerInvariant();
        }
    }
}
