/*
 * Immutable record that names a package by id, version and file path.
 */
namespace UiPath.ProjectPackager.IpcContracts.Common;

public record IpcNugetPackage(string PackageId, string PackageVersion, string PackagePath);
