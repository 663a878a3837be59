/*
 * Installs a process package and its dependencies into a per-package folder and reports where the
 * project landed. Install holds an async lock keyed by the lowercased parent of the destination
 * folder, runs InstallCore on a pool thread, then pairs the result with the project folder for the
 * chosen target framework. InstallCore writes a ".success" or ".fail" marker file into the
 * destination folder, and IsInstalled reads those markers before falling back to the package hash
 * file. InstallProjectCommand carries the options and turns them into the package manager's
 * command; ProjectPackageSources splits feeds into process sources and the rest.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Configuration;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Project;
using UiPath.Service.Core.Properties;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Utils;
using UiPath.Shared.Utilities;
using UiPath.Shared;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Service.Core;

public interface IProjectInstaller
{
    Task<ProjectItems> Install(InstallProjectCommand installCommand);
}

public class ProjectInstaller : IProjectInstaller
{
    /// <summary>
    /// Serialises installs that share the same lock key; the reentrant locker is per instance, so
    /// separate installers do not block each other.
    /// </summary>
    private readonly ReentrancyKeyLocker _keyLocker = new ReentrancyKeyLocker();
    private readonly IPackageManager _packageManager;
    private readonly WorkflowProjectRepository _workflowProjectRepository = new WorkflowProjectRepository(null);

    public ProjectInstaller(IPackageManager packageManager, IRobotTelemetryClient telemetryClient)
    {
        _packageManager = packageManager ?? throw new ArgumentNullException(nameof(packageManager));
    }

    /// <summary>
    /// The lock key is the parent directory, lowercased, so installs whose folders share a parent
    /// run one at a time even when the paths differ only in letter case.
    /// </summary>
    public async Task<ProjectItems> Install(InstallProjectCommand installCommand)
    {
        var destinationFolderName = installCommand.DestinationFolder;
        InstallPackagesResult result;
        using (
            var lockerRef = await _keyLocker.LockAsync(
                Path.GetDirectoryName(destinationFolderName).ToLower(),
                installCommand.CancellationToken))
        {
            //need to to this in new thread, otherwise other nuget commands will run in the same thread
            result = await Task.Run(async () => { return await InstallCore(installCommand); });
        }

        // The project folder is derived again from the destination folder and target framework,
        // not taken from the install result.
        var projectFolder = WorkflowProjectConstants.GetProjectFolder(destinationFolderName,
            installCommand.TargetFramework);
        var wfInfo = new WorkflowFileInfo(installCommand.Package.Id, installCommand.Package.Version, projectFolder);
        return new ProjectItems(wfInfo, result);
    }

    /// <summary>
    /// Marker files decide in this order: a ".success" file wins even if a ".fail" file also
    /// exists, a ".fail" file means not installed, and with neither the package hash file is the
    /// test.
    /// </summary>
    public static bool IsInstalled(InstallProjectCommand installCommand)
    {
        var destinationFolderName = installCommand.DestinationFolder;
        if (File.Exists(InstallationSuccessfulFilePath(destinationFolderName)))
        {
            return true;
        }

        if (File.Exists(InstallationFailedFilePath(destinationFolderName)))
        {
            return false;
        }

        return File.Exists(installCommand.GetHashFileName());
    }

    /// <summary>
    /// Failure only throws when every dependency must be restored; on a later install whose project
    /// does not demand a full restore, a failed result is still marked successful and returned with
    /// Success false.
    /// </summary>
    protected virtual async Task<InstallPackagesResult> InstallCore(InstallProjectCommand installCommand)
    {
        var errorLogger = new AggregateErrorsLogger();
        var destinationFolderName = installCommand.DestinationFolder;
        var installPackageCommand = installCommand.ToPackageCommand();
        // Errors reach the aggregate logger only when the command had no logger of its own; its
        // messages become the inner exception below.
        installPackageCommand.Logger ??= errorLogger;

        InstallPackagesResult installResult;
        var packageJustInstalled = installCommand.Package;
        // The raw result is passed through ExcludingPackage for the process package before Success
        // is checked.
        installResult = (await _packageManager.InstallPackages(installPackageCommand)).ExcludingPackage(packageJustInstalled);
        if (!installResult.Success && MustRestoreAllDependencies())
        {
            MakeInstallationFailed();
            var errorMessages = errorLogger.ErrorMessages;
            // With no collected messages the inner exception is null, so the thrown exception
            // carries only the formatted package id and version.
            var failedPackageSource = errorMessages.IsEmpty ? null : new Exception(string.Join(Environment.NewLine, errorMessages));
            throw new Exception(string.Format(Resources.Robot_FailedInstallPackage,
                    packageJustInstalled.Id, packageJustInstalled.Version),
                innerException: failedPackageSource);
        }

        MarkInstallationSuccessful();
        return installResult;

        // No hash file next to the nupkg counts as a first install, which always needs a full
        // restore; otherwise the flag comes from the installed project's project.json.
        bool MustRestoreAllDependencies()
        {
            if (!File.Exists(installCommand.GetHashFileName()))
            {
                //First installation
                return true;
            }

            var projectPath = WorkflowProjectConstants.GetProjectJsonPath(destinationFolderName,
                installCommand.TargetFramework);
            var projectJson = _workflowProjectRepository.OpenProjectFromPath(projectPath);
            return projectJson.MustRestoreAllDependencies;//we must restore all dependencies => install all packages
        }

        // Creating the new marker and deleting the opposite one keeps at most one marker in place,
        // which IsInstalled relies on.
        void MarkInstallationSuccessful()
        {
            FileUtils.CreateEmptyFile(InstallationSuccessfulFilePath(destinationFolderName));
            FileUtils.DeleteFile(InstallationFailedFilePath(destinationFolderName));
        }

        void MakeInstallationFailed()
        {
            FileUtils.CreateEmptyFile(InstallationFailedFilePath(destinationFolderName));
            FileUtils.DeleteFile(InstallationSuccessfulFilePath(destinationFolderName));
        }
    }

    private static string InstallationFailedFilePath(string folder)
    {
        return Path.Combine(folder, ".fail");
    }

    private static string InstallationSuccessfulFilePath(string folder)
    {
        return Path.Combine(folder, ".success");
    }
}

/// <summary>
/// Result of Install: the installed package info, whose Directory is exposed as ProjectFolder, plus
/// the package manager's result.
/// </summary>
public readonly struct ProjectItems
{
    public ProjectItems(WorkflowFileInfo nugetPackage, InstallPackagesResult installResult)
    {
        NuGetPackage = nugetPackage ?? throw new ArgumentNullException(nameof(nugetPackage));
        InstallResult = installResult;
    }

    public WorkflowFileInfo NuGetPackage { get; }

    public string ProjectFolder => NuGetPackage.Directory;

    public InstallPackagesResult InstallResult { get; }
}

public class InstallProjectCommand
{
    /// <summary>
    /// Both source arrays must be non-null; the destination folder is computed once here from the
    /// package and root folder and never changes afterwards.
    /// </summary>
    public InstallProjectCommand(Package package, ProjectPackageSources sources, string rootFolder)
    {
        Package = package;
        if(sources.ProcessSources is null || sources.OtherSources is null)
        {
            throw new ArgumentOutOfRangeException(nameof(sources));
        }
        Sources = sources;
        RootFolder = rootFolder ?? throw new ArgumentNullException(nameof(rootFolder));
        DestinationFolder = InstallPackageCommand.GetPackageFolder(Package, RootFolder);
    }

    public bool SecureXaml { get; set; } = true;
    public bool RedirectOldCoreActivities { get; set; } = true;
    internal bool IncludeConfiguredSources { get; set; } = true;
    public Package Package { get; }
    public ProjectPackageSources Sources { get; internal set; }
    public ILogger Logger { get; set; }
    public string RootFolder { get; }
    public CancellationToken CancellationToken { get; set; }
    public TargetFramework TargetFramework { get; set; }
    public string DestinationFolder { get; }

    public string GetNupkgFileName()
    {
        return InstallPackageCommand.GetNupkgFileName(DestinationFolder, Package.Id, Package.Version);
    }

    /// <summary>
    /// The hash file sits beside the nupkg with ".sha512" appended, and its presence marks that the
    /// package was installed before.
    /// </summary>
    internal string GetHashFileName()
    {
        return GetNupkgFileName() + ".sha512";
    }

    internal InstallPackageCommand ToPackageCommand()
    {
        // The version is wrapped in brackets, an exact NuGet version range, so "1.2.0" becomes
        // "[1.2.0]" and no newer version is chosen.
        var command = new UiPath.NuGet.UiPathUtils.ConfigurationInstallPackageCommand(
            TargetFramework, Package.ToString(), DestinationFolder, Sources.All(),
            new[]
            {
                // install/restore the exact version of the installed process
                new Package(Package.Id, $"[{Package.Version}]")
            },
            IncludeConfiguredSources)
        {
            // Legacy target frameworks get a content-only install; the command's DestinationFolder
            // is set to the root folder, not to this command's per-package folder.
            ContentOnly = TargetFramework == TargetFramework.Legacy, //only lambdas and old activities
            Logger = Logger,
            DestinationFolder = RootFolder,
            CancellationToken = CancellationToken,
        };
        // Each process source is mapped to a pattern list holding only the process package id,
        // tying that id to the process feeds.
        var sources = new List<string> { Package.Id };
        foreach (var processSource in Sources.ProcessSources)
        {
            command.AddSourceMapping(processSource.Name, sources);
        }
        return command;
    }
}

/// <summary>
/// Feed lists for an install; All yields the process sources first, then the others.
/// </summary>
public readonly record struct ProjectPackageSources(PackageSource[] ProcessSources, PackageSource[] OtherSources)
{
    /// <summary>
    /// Wraps one process feed and one other feed, each as a single-element array.
    /// </summary>
    public ProjectPackageSources(string processSource, string otherSource)
        : this(new[] { new PackageSource(processSource) }, new[] { new PackageSource(otherSource) }) { }
    public IEnumerable<PackageSource> All() => ProcessSources.Concat(OtherSources);
}
