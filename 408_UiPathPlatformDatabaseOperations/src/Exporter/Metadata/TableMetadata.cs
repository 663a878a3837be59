/*
 * Records what was exported for one table: its schema and name, an entity count, and the data
 * files and external files written for it. Its checksum is built lazily from the checksums of all
 * data files, followed by those of all external files, then hashed via ChecksumBuilder and cached.
 * ExportMetadata in turn joins these per-table checksums into its own.
 */
using System.Text;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;

public class TableMetadata
{
    private string _checksum;

    public string Checksum
    {
        get
        {
            // A null or empty value, including one set through the setter, causes recomputation
            // from the current file lists.
            if (string.IsNullOrEmpty(_checksum))
            {
                _checksum = GenerateChecksum();
            }

            return _checksum;
        }
        set => _checksum = value;
    }

    public List<ExportFile> ExportFiles { get; } = new();

    public List<ExportFile> ExternalFiles { get; } = new();

    public string Schema { get; set; }

    public string TableName { get; set; }

    public int EntitiesCount { get; set; }

    private string GenerateChecksum()
    {
        var buffer = new StringBuilder();
        foreach (var exportFile in ExportFiles)
        {
            buffer.Append(exportFile.Checksum);
        }

        foreach (var externalFile in ExternalFiles)
        {
            buffer.Append(externalFile.Checksum);
        }

        return ChecksumBuilder.GenerateChecksum(buffer.ToString());
    }

    /// <summary>
    /// For schema dbo and table Users this gives [dbo].[Users].
    /// </summary>
    public string GetTableFullName()
    {
        return $"[{Schema}].[{TableName}]";
    }
}
