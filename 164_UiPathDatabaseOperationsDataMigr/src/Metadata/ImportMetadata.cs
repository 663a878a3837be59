using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// The progress of an import: per table, the export files already imported.
    /// </summary>
    public class ImportMetadata
    {
        public ImportMetadata(string identifier, string version)
        {
            Identifier = identifier;
            Version = version;
        }

        public string Identifier { get; }

        public string Version { get; }

        public List<ImportTableMetadata> ImportedData { get; } = new List<ImportTableMetadata>();

        public ImportTableMetadata GetImportForTable(TableDescription targetTable) =>
            ImportedData.FirstOrDefault(x => x.Schema == targetTable.Schema && x.TableName == targetTable.Name);
    }
}
