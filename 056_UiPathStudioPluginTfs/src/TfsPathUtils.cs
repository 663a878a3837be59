/*
 * Builds "$/project/subfolder" by trimming leading and trailing slashes from the subfolder before
 * joining it under the project root; a null subfolder throws.
 */
using Microsoft.TeamFoundation.VersionControl.Common;

namespace UiPath.Studio.Plugin.Tfs
{
    internal class TfsPathUtils
    {
        internal static string BuildServerPath(string projectName, string projectSubfolder)
        {
            return VersionControlPath.Combine($"$/{projectName}", projectSubfolder.Trim('/'));
        }
    }
}
