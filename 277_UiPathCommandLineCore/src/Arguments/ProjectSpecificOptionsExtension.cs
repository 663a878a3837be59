/*
 * Reads the name or projectId field from each project.json file that PathUtilService resolves from
 * a ProjectSpecificOptions path. Each public method opens every resolved file and adds the field's
 * value to a list. Names are passed through HashOut and ids are kept as read. A path that cannot
 * be resolved gives an empty list, but a resolved file that is missing or cannot be parsed throws
 * CommandException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelemetryClient.Util;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Properties;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;

namespace UiPath.CommandLine.Core.Arguments
{
    internal static class ProjectSpecificOptionsExtension
    {
        private static readonly string nameKey = "name";
        private static readonly string projectIdKey = "projectId";

        /// <summary>
        /// One shared instance is created with the class and serves every call.
        /// </summary>
        private static readonly IPathUtilService s_pathUtilService = new PathUtilService();

        public static List<string> GetProjectNames(this ProjectSpecificOptions options)
        {
            var projectNames = new List<string>();
            foreach (var path in GetProjectJsonPaths(options.ProjectPath))
            {
                projectNames.TryAddKey(nameKey, path, true);
            }
            return projectNames;
        }

        public static List<string> GetProjectIds(this ProjectSpecificOptions options)
        {
            var projectIds = new List<string>();
            foreach (var path in GetProjectJsonPaths(options.ProjectPath))
            {
                projectIds.TryAddKey(projectIdKey, path, false);
            }
            return projectIds;
        }

        /// <summary>
        /// A CommandException from path resolution is caught and turned into an empty sequence.
        /// Callers therefore get an empty list instead of an error.
        /// </summary>
        private static IEnumerable<string> GetProjectJsonPaths(string projectPath)
        {
            try
            {
                return s_pathUtilService.GetProjectJsonPaths(projectPath);
            }
            catch (CommandException)
            {
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// A file that lacks the key adds nothing, so the list can be shorter than the file count.
        /// For example, three files where one has no projectId give two ids.
        /// </summary>
        private static void TryAddKey(this List<string> projectNames, string key, string projectJsonPath, bool hashOut)
        {
            if (!File.Exists(projectJsonPath))
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.InvalidProjectJsonPath, projectJsonPath));
            }

            // Disposing the JsonTextReader also closes the file, because CloseInput defaults to
            // true.
            using (JsonTextReader reader = new JsonTextReader(File.OpenText(projectJsonPath)))
            {
                JObject projectJObject;
                try
                {
                    projectJObject = JObject.Load(reader);
                }
                catch (JsonReaderException ex)
                {
                    throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.UnableToParseArgumentsFileError, ex.Message));
                }
                if (projectJObject.ContainsKey(key))
                {
                    var name = projectJObject[key].Value<string>();
                    if (hashOut)
                    {
                        name = name.HashOut();
                    }
                    projectNames.Add(name);
                }
            }
        }
    }
}
