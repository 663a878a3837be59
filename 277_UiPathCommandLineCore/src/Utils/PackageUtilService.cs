/*
 * Reads metadata from automation projects and their .nupkg archives with Newtonsoft JSON.
 * GetPackageType opens the archive, picks the shallowest project.json and classifies it through
 * GetProjectType. GetProjectType checks designOptions first, then projectType, then studioVersion.
 * The other methods read the name and projectVersion from a project.json on disk, open a package
 * file for upload, and take the version and id from a package's nuspec.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Utils.Exceptions;

namespace UiPath.CommandLine.Core.Utils
{
    public class PackageUtilService : IPackageUtilService
    {
        /// <summary>
        /// Entries are matched with EndsWith against their full path, so a file with this suffix in
        /// any folder is a candidate.
        /// </summary>
        public const string ProjectJson = "project.json";

        public async Task<PackageType> GetPackageType(string packagePath)
        {
            using (var archive = ZipFile.OpenRead(packagePath))
            {
                // Sometimes the automation project has a project.json for each variant of it, and this won't be the top most.
                // So get the project.json file that is in the top most folder.
                // E.g. project.json is the top most project.json in this structure:
                // - project.json
                // - run.json
                // - .local/has-references/Activities/Main.xaml
                // - .local/has-references/project.json
                // - .local/no-references/Activities/Main.xaml
                // - .local/no-references/project.json

                var projectJsonEntry = archive.Entries
                    .Where(e => e.FullName.EndsWith(ProjectJson))
                    .MinBy(e => e.FullName.Count(c => c == '/'));

                // Depth is the number of slashes, so in the example the root file scores 0 and
                // each variant copy scores 2. MinBy keeps the first entry on a tie and returns
                // null when nothing matches, and a package with no project.json is reported as
                // Unknown.
                if (projectJsonEntry is null)
                {
                    return PackageType.Unknown;
                }

                using (var projectJsonStream = projectJsonEntry.Open())
                {
                    using (StreamReader projectJsonReader = new StreamReader(projectJsonStream))
                    {
                        return GetProjectType(await projectJsonReader.ReadToEndAsync());
                    }
                }
            }
        }

        public string GetAutomationProjectVersion(string projectJsonPath)
        {
            // The file is read and parsed on every call. A missing key raises
            // AutomationProjectVersionParseException, while a missing file or invalid JSON
            // surfaces as the reader's or parser's own exception.
            if (JObject.Parse(File.ReadAllText(projectJsonPath)).TryGetValue("projectVersion", out var projectVersion))
            {
                return projectVersion.Value<string>();
            }

            throw new AutomationProjectVersionParseException("Could not parse 'projectVersion' from project.json file.");
        }

        public string GetPackageName(string projectJsonPath)
        {
            // Unlike the version lookup, a missing name gives an empty string instead of throwing.
            if (JObject.Parse(File.ReadAllText(projectJsonPath)).TryGetValue("name", out var projectName))
            {
                return projectName.Value<string>();
            }

            return string.Empty;
        }
        
        public PackageFileParameter GetPackageFileParameter(string packagePath)
        {
            // The stream stays open after this method returns. Ownership passes to the caller, and
            // the stream is released only when DisposeFunc runs.
            var nuPkgFile = File.OpenRead(packagePath);
            return new PackageFileParameter
            {
                FileParameter = new(nuPkgFile, nuPkgFile.Name),
                DisposeFunc = async () => await nuPkgFile.DisposeAsync(),
            };
        }

        public async Task<UploadedPackageModel> GetUploadedPackageModel(string packagePath, UiPath.Orchestrator.Web.ClientV3.BulkItemDtoOfString uploadedPackage)
        {
            // The file and archive are disposed on return. Key is copied from the upload result
            // and is null when uploadedPackage is null.
            await using var nuPkgFile = File.OpenRead(packagePath);
            using var archive = new ZipArchive(nuPkgFile);
            var versionAndId = archive.GetVersionIdFromNuspec();
            versionAndId.Key = uploadedPackage?.Key;

            return versionAndId;
        }

        /// <summary>
        /// Order decides the result. For example, designOptions with projectProfile "Development"
        /// and outputType "Library" gives Library, even if projectType says "Workflow".
        /// </summary>
        private static PackageType GetProjectType(string content)
        {
            var project = JObject.Parse(content);

            // If designOptions exists but its profile is not development, classification falls
            // through to the projectType check.
            if (project.TryGetValue("designOptions", out var designOptions)
               && IsDevelopmentProfile(designOptions))
            {
                if (IsTestsOutputType(designOptions))
                {
                    return PackageType.Tests; 
                }
                if (IsLibraryOutputType(designOptions))
                {
                    return PackageType.Library;
                }

                return PackageType.Process;
            }

            if (project.TryGetValue("projectType", out var projectType))
            {
                // Values are compared after lower-casing, so "Workflow" and "WORKFLOW" both match.
                // Any other value falls through to the studioVersion check.
                if (projectType.Value<string>().ToLowerInvariant() == "workflow")
                {
                    return PackageType.Process;
                }

                if (projectType.Value<string>().ToLowerInvariant() == "library")
                {
                    return PackageType.Library;
                }
            }

            if (project.TryGetValue("studioVersion", out var studioVersion)) // 2006.8 or lower have no designOptions so check for studioVersion
            {
                return PackageType.Process;
            }

            // Reached only when none of the three keys settles the type.
            return PackageType.Unknown;
        }

        private static bool IsDevelopmentProfile(JToken designOptions)
        {
            return designOptions.Value<JObject>().TryGetValue("projectProfile", out var projectProfile)
                   &&
                   (projectProfile.Value<string>().ToLowerInvariant() == "developement" // 2006.8 or lower have this typo in the project.json
                    ||
                    projectProfile.Value<string>().ToLowerInvariant() == "development");
        }

        /// <summary>
        /// Tests is checked before Library, and both read the same outputType key. Any other output
        /// type under a development profile counts as a Process.
        /// </summary>
        private static bool IsTestsOutputType(JToken designOptions)
        {
            return designOptions.Value<JObject>().TryGetValue("outputType", out var outputType)
                   && outputType.Value<string>().ToLowerInvariant() == "tests";
        }
        private static bool IsLibraryOutputType(JToken designOptions)
        {
            return designOptions.Value<JObject>().TryGetValue("outputType", out var outputType)
                   && outputType.Value<string>().ToLowerInvariant() == "library";
        }
    }
}
