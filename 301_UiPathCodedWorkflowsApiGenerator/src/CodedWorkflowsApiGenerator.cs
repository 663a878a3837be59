/*
 * Runs one API generation from parsed command-line options. It checks that the nupkg exists and
 * builds ApiGeneratorOptions. It then installs that package and UiPath.CodedWorkflows from a list
 * of feeds, one of which is a temporary folder holding a copy of the nupkg. If an installed
 * assembly matches the package name, it loads those assemblies with their dependencies and passes
 * them, keyed by file location, to the generator service. Each run creates fresh directories under
 * the system temp path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.CodedWorkflowsApiGenerator.CommandLine.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.CommandLine.Options;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Logging;
using UiPath.CodedWorkflowsApiGenerator.Options;
using UiPath.NuGet;
using UiPath.Shared;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.CommandLine.Common.Utils;

namespace UiPath.CodedWorkflowsApiGenerator.CommandLine
{
    internal class CodedWorkflowsApiGenerator : ICodedWorkflowsApiGenerator
    {
        /// <summary>
        /// Receives the logging scope, options and loaded assemblies, and runs only after a
        /// matching package assembly is found.
        /// </summary>
        private readonly ICodedWorkflowsApiGeneratorService _apiGeneratorService;
        /// <summary>
        /// File existence checks, directory creation and copying go through this abstraction; temp
        /// path lookups use System.IO.Path directly.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        public CodedWorkflowsApiGenerator(ICodedWorkflowsApiGeneratorService apiGeneratorService, IFileSystem fileSystem)
        {
            _apiGeneratorService = apiGeneratorService;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Fails without generating when the package file is missing, so the caller logs the error
        /// and maps it to the error exit code.
        /// </summary>
        public Task Run(LoggingScope parentScope, CommandLineOptions opts)
        {
            return LoggingManager.ExecuteGenerator(parentScope, async innerScope =>
            {
                var packagePath = opts.PackagePath;
                if (!_fileSystem.File.Exists(packagePath))
                {
                    throw new FileNotFoundException($"Path {packagePath} does not exist.", packagePath);
                }

                var apiGeneratorOptions = CreateApiGeneratorOptions(opts);
                // The returned strings are used as file paths: they are matched by suffix below
                // and passed to the resolver.
                var packageAssemblies = await GetAssembliesFromPackageAsync(apiGeneratorOptions);
                
                // The package's own assembly must be among the installed files, e.g. name
                // "My.Activities" matches a path ending in "My.Activities.dll"; with no match
                // nothing is generated and the task still completes without error.
                if (packageAssemblies.Where(a => a.EndsWith($"{apiGeneratorOptions.PackageName}.dll")).FirstOrDefault() != null)
                {
                    var resolver = new AssemblyResolver(parentScope, true);
                    var loadedAssemblies = resolver.LoadDependencies(packageAssemblies);
                    // Keys are each loaded assembly's Location, so two assemblies reporting the
                    // same location would make ToDictionary throw.
                    var assemblyResolver = loadedAssemblies.ToDictionary(a => a.Location, a => a);

                    await _apiGeneratorService.GenerateAsync(parentScope, apiGeneratorOptions, assemblyResolver);
                }
            });
        }

        private ApiGeneratorOptions CreateApiGeneratorOptions(CommandLineOptions opts)
        {
            return new ApiGeneratorOptions
            {
                OutputPath = opts.OutputPath,
                TargetFramework = GetTargetFramework(opts.Framework),
                PackagePath = opts.PackagePath,
                PackageVersion = opts.PackageVersion,
                PackageName = opts.PackageName
            };
        }

        private TargetFramework GetTargetFramework(string framework)
        {
            // Comparison ignores case: "NET6.0-Windows" lowers to "net6.0-windows" and selects
            // Windows, while "net6.0", "net7.0" or any other value gives Portable.
            switch (framework.ToLowerInvariant())
            {
                case "net6.0":
                    return TargetFramework.Portable;
                case "net6.0-windows":
                    return TargetFramework.Windows;
                default:
                    return TargetFramework.Portable;
            }
        }

        private async Task<IEnumerable<string>> GetAssembliesFromPackageAsync(ApiGeneratorOptions options)
        {
            var outputPath = options.OutputPath;
            // CreateDirectory does nothing when the directory already exists, so an existing
            // output path is reused.
            _fileSystem.Directory.CreateDirectory(outputPath);

            var targetFramework = options.TargetFramework;
            
            var packagePath =  options.PackagePath;
            var tempPackagesDir = GetTempPath();
            _fileSystem.Directory.CreateDirectory(tempPackagesDir);
            // The copy gets a fresh GUID folder and is named "{name}.{version}.nupkg", e.g.
            // "My.Activities.1.2.0.nupkg", so it never collides with an earlier file.
            _fileSystem.File.Copy(packagePath, Path.Combine(tempPackagesDir, $"{options.PackageName}.{options.PackageVersion}.nupkg"));
            var package = new Package(options.PackageName, options.PackageVersion);
            // UiPath.CodedWorkflows is installed alongside the target package, always at this
            // fixed version.
            var codedWorkflowsPackage = new Package("UiPath.CodedWorkflows", "23.2.0-alpha.3474491");

            var tempInstallPath = GetTempPath(); 
            // The temp folder is listed last among the sources, so the nupkg copied there can be
            // installed as a local feed even if no remote feed has it.
            var installCommand = new InstallPackageCommand(
                targetFramework,
                "InstallPackageAssembliesForApiGeneration",
                tempInstallPath,
                new List<string>
                {
                    "https://feeds.example/dev/api/v3/index.json",
                    "https://gallery.example/api/v2",
                    "https://packages.example/internal/nuget/v3/index.json",
                    "https://api.nuget.org/v3/index.json",
                    tempPackagesDir
                },
                new List<Package>
                {
                    package,
                    codedWorkflowsPackage
                });

            IPackageManager packageManager = new PackageManager();
            var result = await packageManager.Install(installCommand);
            return result;
        }

        private static string GetTempPath()
        {
            // Format "N" gives 32 hex digits without hyphens, so every call yields a new directory
            // name.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }
    }
}
