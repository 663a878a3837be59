/*
 * Package helpers: detect a package file's type, read the version and name from a project.json
 * path, build a file parameter, and turn an uploaded bulk item into the UploadedPackageModel that
 * deployment takes.
 */
using UiPath.CommandLine.Core.Models;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Utils.Contracts;

public interface IPackageUtilService
{
    Task<PackageType> GetPackageType(string packagePath);
    string GetAutomationProjectVersion(string projectJsonPath);
    string GetPackageName(string projectJsonPath);
    PackageFileParameter GetPackageFileParameter(string packagePath);
    Task<UploadedPackageModel> GetUploadedPackageModel(string packagePath, BulkItemDtoOfString uploadedPackage);
}
