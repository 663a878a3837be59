/*
 * Builds a zip archive of import schema files for a requested version and returns its bytes.
 * "latest" resolves to the first supported version. For each schema class, schema files are
 * written into a new temp directory, along with a readme and attachment files. That directory is
 * zipped, the zip is read into memory, and both temp items are deleted. Unsupported versions raise
 * a not-found exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.Services;

public class ProjectMigrationSchemaService : IProjectMigrationSchemaService
{
    public IEnumerable<string> GetSupportedVersions()
    {
        return ProjectMigrationSchemaHelper.SupportedVersions;
    }

    public async Task<byte[]> GetProjectImportSchemaAsync(string version)
    {
        // The match is case-insensitive, so "LATEST" also maps to SupportedVersions.First().
        if (string.Compare(version, "latest", StringComparison.OrdinalIgnoreCase) == 0)
            version = ProjectMigrationSchemaHelper.SupportedVersions.First();

        // Equals is an ordinal, case-sensitive match, so "V2" does not match "v2".
        var isVersonSupported = ProjectMigrationSchemaHelper.SupportedVersions.Any(ver => ver.Equals(version));
        byte[] schema;

        if (isVersonSupported)
        {
            var rootDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The zip path sits beside rootDirectory, not inside it, so the archive never contains
            // itself.
            var zipFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            FileSystemHelper.CreateDirectory(rootDirectory, true);

            foreach (var type in ProjectMigrationSchemaHelper.ClassesInSchema)
            {
                var schemaForType = ProjectMigrationSchemaHelper.GetSchemaFromTypeDefinition(type, 0, version);

                ProjectMigrationSchemaHelper.CreateSchemaFilesForType(type, rootDirectory, schemaForType);
            }
            ProjectMigrationSchemaHelper.GenerateReadmeFile(version, rootDirectory);
            ProjectMigrationSchemaHelper.GenerateObjectAttachmentFiles(rootDirectory, "attachments");

            FileSystemHelper.CreateZip(rootDirectory, zipFilePath);

            // The bytes are read before cleanup, because deleting the zip afterwards removes the
            // only copy on disk.
            schema = await FileSystemHelper.ReadAllBytes(zipFilePath);

            FileSystemHelper.DeleteDirectory(rootDirectory);
            FileSystemHelper.DeleteFile(zipFilePath);

        }
        else
        {
            throw new CustomNotFoundException($"Schema Version '{version}' is not supported. Please check supported versions.");
        }

        return schema;
    }
}
