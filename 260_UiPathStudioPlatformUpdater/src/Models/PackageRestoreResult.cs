/*
 * Carries the outcome of restoring one package: its id, the directory it was installed into, and
 * the files restored there, all fixed at construction.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Platform.Updater.Models;

public sealed class PackageRestoreResult
{
    public PackageRestoreResult(string packageId, string installDir, IReadOnlyCollection<string> restoredFiles)
    {
        PackageId = packageId;
        InstallDir = installDir;
        RestoredFiles = restoredFiles;
    }

    public string PackageId { get; }
    public string InstallDir { get; }
    public IReadOnlyCollection<string> RestoredFiles { get; }
}
