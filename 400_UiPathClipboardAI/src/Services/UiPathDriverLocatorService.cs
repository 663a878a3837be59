/*
 * Prepares a per-version copy of the driver files and then resolves any assembly whose name starts
 * with "UiPath.Interop" from a chosen file path. Initialize must run once: it first works out that
 * path through MoveUiPathFolder and only then subscribes the resolve handler. MoveUiPathFolder
 * names the copy after the version of UiPath.dll, places it under an app settings folder, copies
 * the files when that folder is new and recopies them when its contents differ. Failed copies and
 * exceptions fall back to the interop file in UiPathLib beside the executing assembly.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

internal class UiPathDriverLocatorService : IUiPathDriverLocatorService
{
    private readonly IFileSystemService _fileSystemService;
    private readonly ITaggedLogger _logger;

    /// <summary>
    /// While this is null, the resolve handler declines every request.
    /// </summary>
    private string? _uiPathInteropFilePath;

    public UiPathDriverLocatorService(
        IFileSystemService fileSystemService,
        ITaggedLoggerFactory loggerFactory)
    {
        _fileSystemService = fileSystemService;
        _logger = loggerFactory.Create<UiPathDriverLocatorService>();
    }

    public void Initialize()
    {
        _uiPathInteropFilePath = MoveUiPathFolder();
        _logger.Debug?.Write("UiPath interop file path: " + _uiPathInteropFilePath);
        // The handler is added only after the path is set, so its first call already sees the
        // final path.
        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;
    }

    private Assembly? CurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
    {
        // Returning null tells the runtime this handler did not resolve the name, so other
        // assemblies are left alone.
        if (_uiPathInteropFilePath == null || !args.Name.StartsWith("UiPath.Interop", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return Assembly.LoadFrom(_uiPathInteropFilePath);
    }

    /// <summary>
    /// Copies the UiPath related files into the different folder based on the version and checks if the UiPath.Interop.dll exists
    /// </summary>
    private string MoveUiPathFolder()
    {
        var executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // This is the fallback result for every failure path below.
        var uiPathInteropDestPath = Path.Combine(executingDir, "UiPathLib", "UiPath.Interop.dll");
        try
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(executingDir, "UiPath", "UiPath.dll"));

            var driversVersion = $"{versionInfo.FileMajorPart}.{versionInfo.FileMinorPart}.{versionInfo.FileBuildPart}.{versionInfo.ProductPrivatePart}";
            var destBaseFolder = GetDestBaseFolder();
            var uiPathDestinationFolder = Path.Combine(destBaseFolder, driversVersion);
            var uiPathSourceFolder = Path.Combine(executingDir, "UiPath");
            var destinationSubfolder = Path.Combine(uiPathDestinationFolder, "UiPath");

            if (!_fileSystemService.DirectoryExists(uiPathDestinationFolder))
            {
                _logger.Debug?.Write("Creating UiPath directory with version: " + driversVersion);
                // Every existing version folder is removed before the new one is created, so the
                // new folder is not deleted with them.
                CleanPreviousUiPathFolders();
                _fileSystemService.CreateDirectory(uiPathDestinationFolder);
                if (!_fileSystemService.TryCopyAllFiles(uiPathSourceFolder, destinationSubfolder))
                {
                    _logger.Error?.Write("Failed creating UiPath directory with version: " + driversVersion);
                    return uiPathInteropDestPath;
                }
            }
            else if (!_fileSystemService.DirectoryEqualsByFiles(uiPathSourceFolder, destinationSubfolder))
            {
                _logger.Warning?.Write("Detected corrupted UiPath directory with version: " + driversVersion);
                // "recover" uipath dir if only some files are missing
                if (!_fileSystemService.TryCopyAllFiles(uiPathSourceFolder, destinationSubfolder))
                {
                    _logger.Error?.Write("Failed recovering UiPath directory with version: " + driversVersion);
                    return uiPathInteropDestPath;
                }
            }

            // The merged driver sits directly in the version folder, not in its UiPath subfolder.
            // When it is missing, it is copied from the fallback file, and the fallback is
            // returned if that copy fails.
            var mergedDriverPath = Path.Combine(uiPathDestinationFolder, "UiPath.Interop.dll");
            if (_fileSystemService.FileExists(mergedDriverPath))
            {
                return mergedDriverPath;
            }

            return !_fileSystemService.TryCopyFile(uiPathInteropDestPath, mergedDriverPath) ? uiPathInteropDestPath : mergedDriverPath;
        }
        catch (Exception ex)
        {
            // The exception is only traced, so Initialize still completes and subscribes the
            // handler with the fallback path.
            ex.Trace(TraceEventType.Error);
            return uiPathInteropDestPath;
        }
    }

    private void CleanPreviousUiPathFolders()
    {
        // Deletion is recursive and its result is ignored, so a folder that cannot be removed
        // stays in place.
        if (_fileSystemService.TryGetDirectories(GetDestBaseFolder(), "*", out var dirs))
        {
            dirs.ForEach(dir => _fileSystemService.TryDeleteDirectory(dir, true));
        }
    }

    private static string GetDestBaseFolder()
    {
        // Version folders are the children of this base folder.
        return Path.Combine(AppSettingsSema.GetFolderPath(), "UiPath");
    }
}
