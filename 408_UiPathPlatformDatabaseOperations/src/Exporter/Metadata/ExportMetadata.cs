/*
 * Describes one export as an identifier, a version and a list of per-table metadata, with a
 * checksum that covers all tables. The checksum is computed lazily on first read and then cached.
 * It joins each table's checksum in list order and hashes the joined text through ChecksumBuilder.
 * Tables added after that first read do not change the cached value.
 */
using System.Text;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;

public class ExportMetadata
{
    public const string ExportFilenameTemplate = "ExportMetadata-{0}";
    private string _checksum;

    public List<TableMetadata> ExportedData { get; } = new();

    public ExportMetadata(string exportIdentifier, string version)
    {
        ExportIdentifier = exportIdentifier;
        Version = version;
    }

    public string ExportIdentifier { get; }

    public string Version { get; }

    public string Checksum
    {
        get
        {
            // Both null and empty count as "not computed", including a value assigned through the
            // setter; any other assigned value is returned unchanged.
            if (string.IsNullOrEmpty(_checksum))
            {
                _checksum = GenerateChecksum();
            }

            return _checksum;
        }
        set => _checksum = value;
    }

    /// <summary>
    /// With identifier "abc" this yields "ExportMetadata-abc".
    /// </summary>
    public string GenerateExportFilename() => string.Format(ExportFilenameTemplate, ExportIdentifier);

    private string GenerateChecksum()
    {
        var buffer = new StringBuilder();
        foreach (var tableMetadata in ExportedData)
        {
            buffer.Append(tableMetadata.Checksum);
        }

        return ChecksumBuilder.GenerateChecksum(buffer.ToString());
    }

    public bool IsEmpty()
    {
        return !ExportedData.Any();
    }

    /// <summary>
    /// Matches on both schema and table name with ordinal string equality. Returns null when no
    /// entry matches, and the first entry when several do.
    /// </summary>
    public TableMetadata? GetExportForTable(TableDescription targetTable)
    {
        return ExportedData.FirstOrDefault(x => x.Schema == targetTable.Schema && x.TableName == targetTable.Name);
    }
}
