/*
 * Supplies the table-information and table-relation queries by reading SQL text embedded in the
 * assembly. The requested schema is bound as a "schema" parameter. Both public methods share one
 * private path: check the schema, find the resource by suffix, read its text, and wrap it in a
 * SqlQuery. Resource names are listed once, on first use, and reused after that.
 */
using System.Reflection;
using System.Resources;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;

namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.DatabaseScripts;

/// <summary>
/// A database scripts handler that fetches queries from assembly embedded resources
/// </summary>
public class EmbeddedScriptsHandler : IDatabaseScriptsHandler
{
    private const string TableRelationsResourceName = "TableRelationsQuery.sql";
    private const string TableInformationResourceName = "TablesInformationQuery.sql";
    /// <summary>
    /// Lazy builds the name list on the first query, once, even if the first calls run at the same
    /// time.
    /// </summary>
    private readonly Lazy<List<string>> _resourcesFullNames;

    public EmbeddedScriptsHandler()
    {
        _resourcesFullNames = new Lazy<List<string>>(GetEmbeddedResourcesNames);
    }

    public async Task<SqlQuery> GetTableInformationQueryAsync(string schema)
    {
        return await GetEmbeddedResourceText(TableInformationResourceName, schema);
    }

    public async Task<SqlQuery> GetTableRelationQueryAsync(string schema)
    {
        return await GetEmbeddedResourceText(TableRelationsResourceName, schema);
    }

    private async Task<SqlQuery> GetEmbeddedResourceText(string scriptName, string schema)
    {
        // A null, empty or whitespace schema is rejected before any resource lookup.
        if (string.IsNullOrWhiteSpace(schema))
        {
            throw new ArgumentException("Schema parameter is invalid", nameof(schema));
        }

        // A manifest name can carry a namespace and folder prefix, so it is matched by suffix; if
        // several names end the same way, the first one listed wins.
        var resName = _resourcesFullNames.Value.FirstOrDefault(x => x.EndsWith(scriptName));

        if (string.IsNullOrEmpty(resName))
        {
            throw new MissingManifestResourceException($"{scriptName} not found in the assembly resources");
        }

        using var stream = GetType()
            .Assembly
            .GetManifestResourceStream(resName);

        if (stream == null)
        {
            throw new MissingManifestResourceException($"{scriptName} not found in the assembly resources");
        }

        using var reader = new StreamReader(stream);
        // The script text becomes the command, and the schema travels as a parameter rather than
        // being spliced into the SQL.
        return new(await reader.ReadToEndAsync())
        {
            CommandParams =
            {
                new SqlQueryParam("schema", schema)
            }
        };
    }

    private List<string> GetEmbeddedResourcesNames()
    {
        return typeof(EmbeddedScriptsHandler)
            .Assembly
            .GetManifestResourceNames()
            .ToList();
    }
}
