/*
 * Lists supported schema versions and returns the import schema for one version as raw bytes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

public interface IProjectMigrationSchemaService
{
    IEnumerable<string> GetSupportedVersions();
    Task<byte[]> GetProjectImportSchemaAsync(string version);
}
