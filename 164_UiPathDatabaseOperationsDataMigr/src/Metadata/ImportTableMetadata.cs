using System.Collections.Generic;

namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// An imported table: the export files already imported into it.
    /// </summary>
    public class ImportTableMetadata : TableMetadata
    {
        public List<OperationFile> ImportedFiles { get; } = new List<OperationFile>();
    }
}
