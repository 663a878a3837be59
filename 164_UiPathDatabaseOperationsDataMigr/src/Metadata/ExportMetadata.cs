using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// The summary of an export (stored as ExportMetadata-{identifier}): its tables and files.
    /// </summary>
    public class ExportMetadata
    {
        public const string ExportFilenameTemplate = "ExportMetadata-{0}";

        private string _checksum;

        /// <summary>
        /// The parameter names match the properties, so the stored summary reads back through this constructor.
        /// </summary>
        public ExportMetadata(string identifier, string version)
        {
            Identifier = identifier;
            Version = version;
        }

        public string Identifier { get; }

        public string Version { get; }

        public List<ExportTableMetadata> ExportedData { get; } = new List<ExportTableMetadata>();

        /// <summary>
        /// The checksum of the tables' checksums in order; computed on first read and kept.
        /// </summary>
        public string Checksum
        {
            get
            {
                if (string.IsNullOrEmpty(_checksum))
                {
                    var buffer = new StringBuilder();
                    ExportedData.ForEach(table => buffer.Append(table.Checksum));
                    _checksum = ChecksumBuilder.GenerateChecksum(buffer.ToString());
                }

                return _checksum;
            }
            set => _checksum = value;
        }

        public string GenerateExportFilename() => string.Format(ExportFilenameTemplate, Identifier);

        public bool IsEmpty() => !ExportedData.Any();

        public ExportTableMetadata GetExportForTable(TableDescription targetTable) =>
            ExportedData.FirstOrDefault(x => x.Schema == targetTable.Schema && x.TableName == targetTable.Name);
    }
}
