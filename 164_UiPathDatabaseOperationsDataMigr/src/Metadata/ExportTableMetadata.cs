using System.Collections.Generic;
using System.Text;
using UiPath.DatabaseOperations.DataMigration.Streaming;

namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// An exported table: its batch files and the external files of its large values.
    /// </summary>
    public class ExportTableMetadata : TableMetadata
    {
        private string _checksum;

        public List<ExportFile> ExportFiles { get; } = new List<ExportFile>();

        public List<ExportFile> ExternalFiles { get; } = new List<ExportFile>();

        /// <summary>
        /// The checksum of the batch files' checksums, then the external files' ones, in order;
        /// computed on first read and kept.
        /// </summary>
        public string Checksum
        {
            get
            {
                if (string.IsNullOrEmpty(_checksum))
                {
                    var buffer = new StringBuilder();
                    ExportFiles.ForEach(file => buffer.Append(file.Checksum));
                    ExternalFiles.ForEach(file => buffer.Append(file.Checksum));
                    _checksum = ChecksumBuilder.GenerateChecksum(buffer.ToString());
                }

                return _checksum;
            }
            set => _checksum = value;
        }
    }
}
