/*
 * Declares lookups of platform package info for a target framework, either one package by id or a
 * read-only collection of packages.
 */
using System.Collections.Generic;
using UiPath.Shared;
using UiPath.Studio.Platform.Contracts.Updater.Models;

namespace UiPath.Studio.Platform.Contracts.Updater.Interfaces
{
    public interface IPackageInfoService
    {
        PlatformPackageInfo GetPackageInfo(string packageId, TargetFramework targetFramework);
        IReadOnlyCollection<PlatformPackageInfo> GetPackagesInfo(TargetFramework targetFramework);
    }
}
