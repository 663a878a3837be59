/*
 * Builds the SQL commands used while importing data, each from an embedded SQL template that the
 * base class loads by resource name. Table and column names are placed into the template's
 * positional placeholders with string.Format. Values such as the export identifier, record id and
 * large column content are attached as named command parameters. No state is kept between calls
 * apart from the constant resource names, so each method can be called on its own.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration.DatabaseScripts;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;

namespace UiPath.Platform.DatabaseOperations.DataMigration.DatabaseScripts;

internal class ImporterScriptsHandler : BaseEmbeddedScriptsHandler
{
    private const string GetLargeColumnsResourceName = "GetLargeColumnsTemplate.sql";
    private const string UpdateLargeColumnsResourceName = "UpdateLargeColumnsTemplate.sql";
    private const string UpdateReferencesResourceName = "UpdateReferencesTemplate.sql";
    private const string SaveSelfReferencesResourceName = "SaveSelfReferences.sql";
    private const string InsertIntoTargetResourceName = "InsertIntoTargetTemplate.sql";
    private const string UpdateSelfReferencesResourceName = "UpdateSelfReferencesTemplate.sql";
    private const string CheckReferencesResourceName = "CheckReferencesTemplate.sql";

    /// <summary>
    /// Placeholders are filled as {0} pkColumn, {1} largeColumn, {2} tempTable, {3} valuePrefix,
    /// and no command parameters are added.
    /// </summary>
    public async Task<SqlQuery> GetLargeColumnsToReplaceSqlAsync(string pkColumn, string largeColumn, string tempTable, string valuePrefix)
    {
        return new SqlQuery(string.Format(await GetEmbeddedResourceTextAsync(GetLargeColumnsResourceName), pkColumn, largeColumn, tempTable, valuePrefix));
    }

    /// <summary>
    /// Binds the stream as a binary "value" parameter, added after the "recordId" parameter that
    /// the shared builder already set.
    /// </summary>
    public async Task<SqlQuery> UpdateLargeColumnSqlAsync(string pkColumn, string largeColumn, string tempTable, object recordId, Stream stream)
    {
        var sqlQuery = await GetUpdateLargeColumnSqlAsync(pkColumn, largeColumn, tempTable, recordId);
        sqlQuery.CommandParams.Add(new SqlQueryParam("value", stream, DbType.Binary));
        return sqlQuery;
    }

    /// <summary>
    /// Same query as the Stream overload, but the reader's content is bound as a DbType.String
    /// "value" parameter.
    /// </summary>
    public async Task<SqlQuery> UpdateLargeColumnSqlAsync(string pkColumn, string largeColumn, string tempTable, object recordId, StreamReader streamReader)
    {
        var sqlQuery = await GetUpdateLargeColumnSqlAsync(pkColumn, largeColumn, tempTable, recordId);
        sqlQuery.CommandParams.Add(new SqlQueryParam("value", streamReader, DbType.String));
        return sqlQuery;
    }

    private async Task<SqlQuery> GetUpdateLargeColumnSqlAsync(string pkColumn, string largeColumn, string tempTable, object recordId)
    {
        // The placeholder order here is {0} tempTable, {1} largeColumn, {2} pkColumn, which
        // differs from the order in the query that reads large columns, so swapping arguments
        // would put names in the wrong slots.
        return new SqlQuery(string.Format(await GetEmbeddedResourceTextAsync(UpdateLargeColumnsResourceName), tempTable, largeColumn, pkColumn))
        {
            CommandParams =
            {
                new SqlQueryParam("recordId", recordId)
            }
        };
    }

    /// <summary>
    /// Fills {0} fkColumn, {1} tempTable, {2} mappingTable, and binds "identifier" and "tableName".
    /// CheckReferencesSqlAsync takes the same inputs but uses a different template.
    /// </summary>
    public async Task<SqlQuery> UpdateReferencesSqlAsync(string exportIdentifier, string fkColumn, string tempTable, string mappingTable, string referencedTable)
    {
        var sqlQuery = new SqlQuery(string.Format(await GetEmbeddedResourceTextAsync(UpdateReferencesResourceName), fkColumn, tempTable, mappingTable));
        sqlQuery.AddParameter("identifier", exportIdentifier);
        sqlQuery.AddParameter("tableName", referencedTable);
        return sqlQuery;
    }

    public async Task<SqlQuery> SaveSelfReferencesSqlAsync(string exportIdentifier, string selfReferenceTableName, string tableName, string pkColumn, string fkColumn, string tempTable)
    {
        // fkColumn goes into placeholder {2} as an identifier and is also bound below as the
        // "fkColumn" parameter value.
        var sqlQuery = new SqlQuery(string.Format(await GetEmbeddedResourceTextAsync(SaveSelfReferencesResourceName), selfReferenceTableName, pkColumn, fkColumn, tempTable));
        sqlQuery.AddParameter("identifier", exportIdentifier);
        sqlQuery.AddParameter("table", tableName);
        sqlQuery.AddParameter("fkColumn", fkColumn);
        return sqlQuery;
    }

    public async Task<SqlQuery> InsertIntoTargetSqlAsync(string exportIdentifier, string tableName, string[] columns, string pkColumn, string tempTable, string mappingTable)
    {
        var sqlTemplate = await GetEmbeddedResourceTextAsync(InsertIntoTargetResourceName);
        // For columns ["Id","Name"] this gives "[Id],[Name]" and then "tmp.[Id],tmp.[Name]". Both
        // lists keep the same order, so the target and source columns line up by position. An
        // empty array yields empty strings.
        var columnsStr = string.Join(",", columns.Select(x => "[" + x + "]"));
        var tmpColumnsStr = string.Join(",",columns.Select(x => "tmp.[" + x + "]"));
        // Placeholders are {0} tableName, {1} tempTable, {2} column list, {3} tmp column list, {4}
        // pkColumn, {5} mappingTable.
        var sqlQuery = new SqlQuery(string.Format(sqlTemplate, tableName,tempTable, columnsStr, tmpColumnsStr, pkColumn, mappingTable));
        sqlQuery.AddParameter("identifier", exportIdentifier);
        return sqlQuery;
    }
    public async Task<SqlQuery> UpdateSelfReferencesSqlAsync(string exportIdentifier, string tableName, string selfReferenceTableName, string mappingTable, string fkColumn)
    {
        // Placeholder order is {0} selfReferenceTableName, {1} mappingTable, {2} fkColumn, {3}
        // tableName, which is not the order of the method's arguments.
        var sqlQuery = new SqlQuery(string.Format(await GetEmbeddedResourceTextAsync(UpdateSelfReferencesResourceName), selfReferenceTableName, mappingTable, fkColumn, tableName));
        sqlQuery.AddParameter("identifier", exportIdentifier);
        return sqlQuery;
    }

    public async Task<SqlQuery> CheckReferencesSqlAsync(string exportIdentifier, string fkColumn, string tempTable, string mappingTable, string referencedTable)
    {
        var sqlQuery = new SqlQuery(string.Format(await GetEmbeddedResourceTextAsync(CheckReferencesResourceName), fkColumn, tempTable, mappingTable));
        sqlQuery.AddParameter("identifier", exportIdentifier);
        sqlQuery.AddParameter("tableName", referencedTable);
        return sqlQuery;
    }
       
}
