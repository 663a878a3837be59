/*
 * Keeps import key mappings in tables of the datamigration schema, through raw SQL on the Entity
 * Framework context. InitializeAsync always returns null, since no export metadata is kept in this
 * database. InsertOrUpdateMappings writes every mapping into NumericMappings in one multi-row
 * INSERT. GetMappingTableName picks the GUID or numeric mapping table from the type of a table's
 * key column.
 */
using System.Data.Entity;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using Abp.EntityFramework;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DataMigration.Importer;

namespace UiPath.Orchestrator.TenantMigrations;

internal class ImportResiliency : IImportResiliency
{
    private const string SelfReferencesTableName = "SelfReferences";
    private const string GuidMappingsTableName = "GuidMappings";
    private const string MappingsTableName = "NumericMappings";
    private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

    
    /// <summary>
    /// Column order must match the value tuples built in InsertOrUpdateMappings: identifier, table
    /// name, source id, target id.
    /// </summary>
    private static readonly List<string> MappingTableColumns = new()
    {
        "Identifier",
        "TableName",
        "SourceId",
        "TargetId"
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="ImportResiliency"/> class.
    /// </summary>
    /// <param name="dbContextProvider">The context in which the metadata will be stored.</param>
    public ImportResiliency(IDbContextProvider<UiPathDbContext> dbContextProvider)
    {
        _dbContextProvider = dbContextProvider;
    }

    public Task<ExportMetadata?> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default)
    {
        // NOTE: we don't export any metadata into the same database
        return Task.FromResult<ExportMetadata?>(null);
    }

    public Task InsertOrUpdateMappings(string exportIdentifier, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken = default)
    {
        var queryBuilder = new StringBuilder();
        // Produces "INSERT INTO
        // [datamigration].[NumericMappings](Identifier,TableName,SourceId,TargetId)".
        queryBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, "INSERT INTO [{0}].[{1}]({2})", "datamigration", MappingsTableName, string.Join(",", MappingTableColumns)));
        queryBuilder.AppendLine("VALUES");

        // A null export identifier is stored as an empty string.
        var parameters = new List<object> { new SqlParameter("@exportIdentifier", exportIdentifier ?? string.Empty) };
        // ToList runs the Select at once, so every @tableName parameter is in the list before it
        // is turned into an array. For two mappings this gives "(@exportIdentifier, @tableName0,
        // 5, 12),(@exportIdentifier, @tableName1, 7, 13)". SourceId and TargetId are written into
        // the SQL text, not bound as parameters.
        var serialisedMappings = initialMappings
            .Select((x, i) =>
            {
                parameters.Add(new SqlParameter($"@tableName{i}", x.TableName ?? string.Empty));
                return $"(@exportIdentifier, @tableName{i}, {x.SourceId}, {x.TargetId})";
            })
            .ToList();
        queryBuilder.AppendLine(string.Join(",", serialisedMappings));

        return ExecuteSqlCommandAsync();

        // The SQL and its parameters are fully built before this point; only the context lookup
        // and the execution are awaited.
        async Task ExecuteSqlCommandAsync()
        {
            var dbContext = await _dbContextProvider.GetDbContextAsync();
            await dbContext.Database.ExecuteSqlCommandAsync(queryBuilder.ToString(), cancellationToken, parameters.ToArray());
        }
    }

    /// <summary>
    /// With no key name given, the first key column is used; otherwise the key column with that
    /// exact name is used. If no such key column exists, null is returned. A Guid key maps to
    /// GuidMappings, and any other type maps to NumericMappings.
    /// </summary>
    public string GetMappingTableName(TableDescription table, string? keyColumnName = null)
    {
        var keyColumns = table.Columns
            .Where(x => x.IsKey);

        var keyColumn = string.IsNullOrEmpty(keyColumnName)
            ? keyColumns.FirstOrDefault()
            : keyColumns.FirstOrDefault(x => x.Name == keyColumnName);
        if (keyColumn is null) return null!;

        return keyColumn.Type.ClrType == typeof(Guid)
            ? $"[{"datamigration"}].[{GuidMappingsTableName}]"
            : $"[{"datamigration"}].[{MappingsTableName}]";
    }

    /// <summary>
    /// Returns the same SelfReferences table for every input table.
    /// </summary>
    public string GetSelfReferencesTableName(TableDescription table)
    {
        return $"[{"datamigration"}].[{SelfReferencesTableName}]";
    }
}
