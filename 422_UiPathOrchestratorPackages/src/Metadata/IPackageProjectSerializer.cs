using System.IO;

using UiPath.Orchestrator.Core.Validation;

namespace UiPath.Orchestrator.Packages.Metadata
{
    /// <summary>
    /// Represents an interface to extract the metadata from a package project.
    /// </summary>
    public interface IPackageProjectSerializer
    {
        /// <summary>
        /// Given a stream corresponding to a package project it will deserialize it and return the <see cref="PackageProjectMetadata" /> extracted from the package project.
        /// </summary>
        /// <param name="input">The stream corresponding to a package project file</param>
        /// <param name="pkgProjMetadata">The extracted <see cref="PackageProjectMetadata" /> at the deserialization</param>
        /// <returns>The <see cref="ValidationResult" /> includes if the process was completed successfully.</returns>
        ValidationResult TryDeserialize(Stream input, out PackageProjectMetadata pkgProjMetadata);
    }
}
