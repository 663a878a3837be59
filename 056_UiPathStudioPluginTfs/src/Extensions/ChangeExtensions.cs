/*
 * Converts a TFS Change into the plugin's TfsChange contract. LocalItemPath takes the item's
 * server path, Status comes from mapping the change type, and Description is that server path
 * shortened by Trim.
 */
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Plugin.Tfs.Models;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Extensions
{
    public static class ChangeExtensions
    {
        public static IChange ToContractsChange(this Change change)
        {
            return new TfsChange
            {
                LocalItemPath = change.Item.ServerItem,
                Status = change.ChangeType.ToContractsChange(),
                Description = Trim(change.Item.ServerItem)
            };
        }

        /// <summary>
        /// Drops the leading "$/" and the first path segment, so "$/Project/src/Main.xaml" finds
        /// '/' at index 9 and returns "src/Main.xaml". A null path, or one with no second slash,
        /// comes back unchanged.
        /// </summary>
        private static string Trim(string serverPath)
        {
            const string prefix = "$/";
            if (serverPath?.StartsWith(prefix) == true)
            {
                var index = serverPath.IndexOf('/', prefix.Length);
                if (index > 0)
                {
                    serverPath = serverPath.Substring(index + 1);
                }
            }

            return serverPath;
        }
    }
}
