/*
 * Turns an optional file-name glob into a predicate over item names, plus an optional literal
 * directory prefix taken from the start of the glob. With no glob, every name passes and the
 * prefix is null. Otherwise names are matched case-insensitively against the whole glob, after the
 * search location and its separator are cut from their start.
 */
using System;
using Microsoft.Extensions.FileSystemGlobbing;
using System.Text.RegularExpressions;

namespace UiPath.Storage.Client.Query
{
    /// <summary>
    /// Results filter.
    /// </summary>
    public sealed class GetItemsFilter
    {
        /// <summary>
        /// FileName/globbing filter.
        /// </summary>
        public string FileNameGlob { get; set; }

        /// <summary>
        /// Create a filter function for all the expected items, based on the file name glob and the location.
        /// </summary>
        public static (Func<string, bool> Filter, string Prefix) CompileFilterAtLocation(GetItemsFilter filter, string location)
        {
            Func<string, bool> fileNameFilter = _ => true;
            string prefix = null;

            if (!string.IsNullOrWhiteSpace(filter?.FileNameGlob))
            {
                var regex = new Regex("^(?<prefix>[^*]+(\\/|\\\\))?(.+)$");
                var m = regex.Match(filter.FileNameGlob);
                var glob = filter.FileNameGlob;
                if (m.Success && m.Groups["prefix"].Success)
                {
                    prefix = m.Groups["prefix"].Value.TrimEnd('\\', '/');
                }
                var glober = new Matcher(StringComparison.OrdinalIgnoreCase);
                glober.AddInclude(glob);

                location = location?.Trim('\\', '/');
                if (string.IsNullOrWhiteSpace(location))
                {
                    fileNameFilter = fileName =>
                    {
                        var match = glober.Match(fileName);
                        return match.HasMatches || false;
                    };
                }
                else
                {
                    fileNameFilter = fileName =>
                    {
                        if (fileName.Length <= location.Length)
                        {
                            return false;
                        }
                        // Drops the location and one separator, so with location "root/dir",
                        // "root/dir/a.txt" becomes "a.txt"; names no longer than the location are
                        // rejected first.
                        var name = fileName.Remove(0, location.Length + 1);
                        var match = glober.Match(name);
                        return match.HasMatches;
                    };
                }
            }

            return (fileNameFilter, prefix);
        }

        public GetItemsFilter Clone()
        {
            return new GetItemsFilter
            {
                FileNameGlob = FileNameGlob
            };
        }
    }
}
