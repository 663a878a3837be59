// Stand-in for the desktop designer's project packager. The designer's build (compiling and
// validating the workflows, signing) is not here: the stand-in packs the project folder as it is
// into a NuGet package (its .nuspec and the files under lib/net45/), writes the new version back
// to project.json, and restores the dependencies of project.json from package sources that are
// local folders.
using System.IO.Compression;
using System.Security;
using Newtonsoft.Json.Linq;
using UiPath.Project;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.ProjectPackager.Packager.Models;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.ProjectPackager.Packager.Models
{
    public class NuGetPackageInfo
    {
        public string Id { get; set; }
        public string Version { get; set; }
    }

    public class BuildPackageResult
    {
        public string NuGetFilePath { get; set; }
        public NuGetPackageInfo NuGetPackage { get; set; }
        public string Author { get; set; }
    }

    public class PackResult
    {
        public BuildPackageResult BuildPackageResult { get; set; }
        public Exception Exception { get; set; }
    }
}

namespace UiPath.Studio.ProjectPackager.Packager.Services
{
    public class RestoreCommandArgs
    {
        public RestoreCommandArgs(string projectPath, string restoreFolder, string nugetConfigFilePath, PackageRestoreContext restoreContext, NuGet.Common.ILogger logger)
        {
            ProjectPath = projectPath;
            RestoreFolder = restoreFolder;
            NugetConfigFilePath = nugetConfigFilePath;
            RestoreContext = restoreContext;
            Logger = logger;
        }

        public string ProjectPath { get; }
        public string RestoreFolder { get; }
        public string NugetConfigFilePath { get; }
        public PackageRestoreContext RestoreContext { get; }
        public NuGet.Common.ILogger Logger { get; }
    }

    public interface IProjectPackagerService
    {
        Task<PackResult> PackProjectExternal(
            string projectPath,
            UpdateProjectVersionEnum publishMode,
            PublishSettings settings,
            IProgress<PackingProgress> progress,
            Action<LogEvent> onLog,
            PackageRestoreContext restoreContext,
            string outputPath);

        Task<bool> RestoreProject(RestoreCommandArgs args, CancellationToken cancellationToken);
    }

    public static class ProjectPackagerServiceFactory
    {
        /// <summary>
        /// The designer's packager takes its project reloader here; the stand-in needs none.
        /// </summary>
        public static IProjectPackagerService CreateStandalonePackager(object projectReloader) => new StandalonePackager();
    }

    internal class StandalonePackager : IProjectPackagerService
    {
        private const string LibFolder = "lib/net45/";

        public Task<PackResult> PackProjectExternal(string projectPath, UpdateProjectVersionEnum publishMode, PublishSettings settings,
            IProgress<PackingProgress> progress, Action<LogEvent> onLog, PackageRestoreContext restoreContext, string outputPath)
        {
            try
            {
                progress?.Report(new PackingProgress { CurrentStep = StepProgressEnum.StepStartBuild });
                var projectJsonPath = Directory.Exists(projectPath) ? Path.Combine(projectPath, "project.json") : projectPath;
                var projectFolder = Path.GetDirectoryName(Path.GetFullPath(projectJsonPath));
                var project = JObject.Parse(File.ReadAllText(projectJsonPath));
                var id = project.Value<string>("name")?.Replace(' ', '_');
                if (string.IsNullOrEmpty(id))
                {
                    throw new ArgumentException("project.json has no name.", nameof(projectPath));
                }

                var version = project.Value<string>("projectVersion");
                if (publishMode == UpdateProjectVersionEnum.UpdateMinor || settings?.NewVersion != null)
                {
                    ProjectVersion.TryParse(version, out var current);
                    version = (settings?.NewVersion ?? ProjectVersion.NextVersion(current)).ToString();
                    project["projectVersion"] = version;
                    File.WriteAllText(projectJsonPath, project.ToString());
                }

                Directory.CreateDirectory(outputPath);
                var packagePath = Path.Combine(outputPath, $"{id}.{version}.nupkg");
                File.Delete(packagePath);
                using (var archive = ZipFile.Open(packagePath, ZipArchiveMode.Create))
                {
                    var nuspec = archive.CreateEntry(id + ".nuspec");
                    using (var writer = new StreamWriter(nuspec.Open()))
                    {
                        writer.Write(BuildNuspec(id, version, project));
                    }

                    foreach (var file in Directory.EnumerateFiles(projectFolder, "*", SearchOption.AllDirectories))
                    {
                        var relative = Path.GetRelativePath(projectFolder, file).Replace('\\', '/');
                        if (relative.StartsWith(".") || relative.Contains("/."))
                        {
                            continue;
                        }

                        archive.CreateEntryFromFile(file, LibFolder + relative);
                    }
                }

                progress?.Report(new PackingProgress { CurrentStep = StepProgressEnum.BuildDone });
                return Task.FromResult(new PackResult
                {
                    BuildPackageResult = new BuildPackageResult
                    {
                        NuGetFilePath = packagePath,
                        NuGetPackage = new NuGetPackageInfo { Id = id, Version = version },
                    },
                });
            }
            catch (Exception e)
            {
                onLog?.Invoke(new LogEvent { FormattedMessage = e.Message });
                return Task.FromResult(new PackResult { Exception = e });
            }
        }

        /// <summary>
        /// Each dependency of project.json is taken from the first local-folder source (of the
        /// restore context, then of the NuGet.Config file's packageSources) that holds
        /// ID.VERSION.nupkg (the lower bound of a version range) and unpacked into
        /// RESTORE_FOLDER/ID/VERSION. False when one of them is found nowhere.
        /// </summary>
        public Task<bool> RestoreProject(RestoreCommandArgs args, CancellationToken cancellationToken)
        {
            var projectJsonPath = Directory.Exists(args.ProjectPath) ? Path.Combine(args.ProjectPath, "project.json") : args.ProjectPath;
            var dependencies = JObject.Parse(File.ReadAllText(projectJsonPath))["dependencies"] as JObject ?? new JObject();
            var configSources = args.NugetConfigFilePath is not null && File.Exists(args.NugetConfigFilePath)
                ? System.Xml.Linq.XDocument.Load(args.NugetConfigFilePath).Descendants("packageSources").SelectMany(p => p.Elements("add")).Select(e => (string)e.Attribute("value"))
                : [];
            var folders = args.RestoreContext.PackageSources.Select(s => s.Source).Concat(configSources).Where(Directory.Exists).ToList();

            foreach (var dependency in dependencies.Properties())
            {
                var version = dependency.Value.ToString().Trim('[', ']', '(', ')', ' ').Split(',')[0].Trim();
                var fileName = $"{dependency.Name}.{version}.nupkg";
                var package = folders.Select(f => Path.Combine(f, fileName)).FirstOrDefault(File.Exists);
                if (package is null)
                {
                    return Task.FromResult(false);
                }

                var target = Path.Combine(args.RestoreFolder, dependency.Name.ToLowerInvariant(), version);
                Directory.CreateDirectory(target);
                // Each entry in turn, over what an earlier restore left (both frameworks have this form).
                using (var archive = ZipFile.OpenRead(package))
                {
                    foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                    {
                        var destination = Path.Combine(target, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        entry.ExtractToFile(destination, overwrite: true);
                    }
                }
                File.Copy(package, Path.Combine(target, fileName.ToLowerInvariant()), overwrite: true);
            }

            return Task.FromResult(true);
        }

        private static string BuildNuspec(string id, string version, JObject project)
        {
            var dependencies = (project["dependencies"] as JObject)?.Properties()
                .Select(d => $"      <dependency id=\"{SecurityElement.Escape(d.Name)}\" version=\"{SecurityElement.Escape(d.Value.ToString())}\" />") ?? [];
            return $@"<?xml version=""1.0"" encoding=""utf-8""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd"">
  <metadata>
    <id>{SecurityElement.Escape(id)}</id>
    <version>{SecurityElement.Escape(version)}</version>
    <authors>{SecurityElement.Escape(project.Value<string>("name"))}</authors>
    <description>{SecurityElement.Escape(project.Value<string>("description") ?? id)}</description>
    <dependencies>
{string.Join(Environment.NewLine, dependencies)}
    </dependencies>
  </metadata>
</package>";
        }
    }
}
