/*
 * Declares a contract for asynchronously checking the licenses of a set of packages, optionally
 * against a target framework, yielding a boolean result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.NuGet;
using UiPath.Shared;

namespace UiPath.PackageExplorer.Core.Services.Interfaces;

public interface IPackagesLicensesValidator
{
    Task<bool> ValidatePackagesLicensesAsync(IEnumerable<Package> packages, TargetFramework? targetFramework, CancellationToken ct);
}
