/*
 * Builds a PackageKey from a package DTO's Id and Version, in that order.
 */
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.Application.Extensions
{
    public static class PackageKeyExtensions
    {
        public static PackageKey ToPackageKey(this PackageDto package)
        {
            return new(package.Id, package.Version);
        }
    }
}
