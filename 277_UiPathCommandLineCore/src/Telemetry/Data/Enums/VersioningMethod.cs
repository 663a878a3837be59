/*
 * Telemetry labels for how a package version is chosen.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Enums;

public enum VersioningMethod
{
    AutogeneratePackageVersion,
    UseSpecifiedVersionInProject,
    DefineCustomPackageVersioning
}
