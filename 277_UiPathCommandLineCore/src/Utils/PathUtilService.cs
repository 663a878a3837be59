/*
 * Turns user-supplied paths into lists of project.json or .nupkg files and creates directories on
 * request. Problems are reported as CommandException with a localized message. Both file lookups
 * go through GetPaths, which accepts either a single file with the right ending or a directory
 * searched one level deep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Utils.Contracts;
using Resources = UiPath.CommandLine.Core.Properties.UiPath_Extensions_CommandLine_Core;

namespace UiPath.CommandLine.Core.Utils
{
    public class PathUtilService : IPathUtilService
    {
        public void EnsureDirectoryExists(string path)
        {
            try
            {
                if (Directory.Exists(path) is false)
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                // Any creation failure is rethrown with the path and the original message text.
                // The original exception is not kept as the inner exception.
                throw new CommandException(string.Format(Resources.CreatePathError, path, ex.Message));
            }
        }

        public IEnumerable<string> GetProjectJsonPaths(string projectPath)
        {
            var projectFileName = "project.json";

            var paths = GetPaths(projectPath, projectFileName, Resources.InvalidProjectJsonPath);

            if(paths.Any())
            {
                return paths;
            }

            // This fallback runs only for a directory with no project.json at its top, because a
            // file path either returns or throws in GetPaths. For example, root/A/project.json and
            // root/B/project.json are both returned, but root/A/x/project.json is not.
            paths = Directory.GetDirectories(projectPath).Select(d => Directory.GetFiles(d, projectFileName, SearchOption.TopDirectoryOnly)).SelectMany(s => s).ToArray();
            
            if(paths.Any())
            {
                return paths;
            }

            throw new CommandException(string.Format(Resources.NoProjectJsonPath, projectPath));
        }

        public IEnumerable<string> GetPackagePaths(string packagesPath)
        {
            var paths = GetPaths(packagesPath, ".nupkg", Resources.InvalidNuPkgPath);
            if (paths.Any())
            {
                return paths;
            }

            throw new CommandException(string.Format(Resources.NoPackagesPath, packagesPath));
        }

        private static string[] GetPaths(string filePath, string fileEnding, string invalidPathMessage)
        {
            FileAttributes attr;
            try
            {
                // A FileNotFoundException becomes the invalid-path error, formatted with the path
                // and the current user name.
                attr = File.GetAttributes(filePath);
            }
            catch (FileNotFoundException)
            {
                throw new CommandException(string.Format(invalidPathMessage, filePath, Environment.UserName));
            }

            // detect whether it is a directory or file
            if ((attr & FileAttributes.Directory) != FileAttributes.Directory)
            {
                // A file is accepted only if its name ends with fileEnding. That is the full name
                // "project.json" for projects and ".nupkg" for packages.
                if (!filePath.EndsWith(fileEnding))
                {
                    throw new CommandException(string.Format(invalidPathMessage, filePath, Environment.UserName));
                }

                return new[] { filePath };
            }

            // The directory search uses the pattern "*" plus the ending and looks only in the top
            // directory. An empty result returns an empty array instead of throwing, so each
            // caller picks its own fallback or error.
            var printFunctions = Directory.GetFiles(filePath, "*" + fileEnding, SearchOption.TopDirectoryOnly);

            if (printFunctions.Length > 0)
            {
                return printFunctions;
            }

            return Array.Empty<string>();
        }
    }
}
