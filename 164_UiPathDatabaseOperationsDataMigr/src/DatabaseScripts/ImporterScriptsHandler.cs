/*
 * Builds the SQL queries used on import by filling the positional placeholders of embedded
 * template scripts and attaching named parameters. Each method loads its template through the base
 * class and formats identifiers such as table and column names into the text with string.Format.
 * Values such as the export identifier travel as parameters instead. Because string.Format is
 * used, literal braces in a template must be doubled. The argument order in each call decides
 * which placeholder each name fills.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;

namespace UiPath.DatabaseOperations.DataMigration.DatabaseScripts
{
    internal class ImporterScriptsHandler : BaseEmbeddedScriptsHandler
    {
        /// <summary>
        /// Resource lookup matches by suffix, so these are plain file names, not full manifest
        /// names.
        /// </summary>
        private const string GetLargeColumnsResourceName = "GetLargeColumnsTemplate.sql";
        private const string UpdateReferencesResourceName = "UpdateReferencesTemplate.sql";
        private const string SaveSelfReferencesResourceName = "SaveSelfReferences.sql";
        private const string InsertIntoTargetWithMappingResourceName = "InsertIntoTargetWithMappingTemplate.sql";
        private const string InsertIntoTargetResourceName = "InsertIntoTargetTemplate.sql";
        private const string UpdateSelfReferencesResourceName = "UpdateSelfReferencesTemplate.sql";
        private const string CheckReferencesResourceName = "CheckReferencesTemplate.sql";

        public async Task<SqlQuery> GetLargeColumnsToReplaceSqlAsync(string[] pkColumns, string largeColumn, string tempTable, string valuePrefix)
        {
            var scriptText = await GetEmbeddedResourceTextAsync(GetLargeColumnsResourceName);
            // Each key column is bracketed and the results are comma-joined: ["Id","Tenant"] gives
            // "[Id],[Tenant]", which fills {0}. largeColumn goes into {1} as given, without
            // brackets.
            var pkColumnsSql = string.Join(",", pkColumns.Select(x => $"[{x}]"));
            var sql = string.Format(scriptText, pkColumnsSql, largeColumn, tempTable, valuePrefix);
            var result = new SqlQuery(sql);
            return result;
        }

        public async Task<SqlQuery> UpdateReferencesSqlAsync(string exportIdentifier, string fkColumn, string tempTable, string mappingTable, string referencedTable)
        {
            var scriptText = await GetEmbeddedResourceTextAsync(UpdateReferencesResourceName);
            // The formatting matches CheckReferencesSqlAsync placeholder for placeholder, so both
            // templates see fkColumn, tempTable and mappingTable in {0} to {2}. referencedTable is
            // passed only as the tableName parameter.
            var sql = string.Format(scriptText, fkColumn, tempTable, mappingTable);
            var result = new SqlQuery(sql);
            result.AddParameter("identifier", exportIdentifier);
            result.AddParameter("tableName", referencedTable);
            return result;
        }

        public async Task<SqlQuery> SaveSelfReferencesSqlAsync(string exportIdentifier, string selfReferenceTableName, string tableName, string pkColumn, string fkColumn, string tempTable)
        {
            var scriptText = await GetEmbeddedResourceTextAsync(SaveSelfReferencesResourceName);
            // fkColumn is used twice: it is formatted into {2} and also bound as the fkColumn
            // parameter.
            var sql = string.Format(scriptText, selfReferenceTableName, pkColumn, fkColumn, tempTable);
            var result = new SqlQuery(sql);
            result.AddParameter("identifier", exportIdentifier);
            result.AddParameter("table", tableName);
            result.AddParameter("fkColumn", fkColumn);
            return result;
        }

        public async Task<SqlQuery> InsertIntoTargetWithMappingsSqlAsync(string exportIdentifier, string tableName, string[] columns, string pkColumn, string tempTable, string mappingTable)
        {
            var scriptText = await GetEmbeddedResourceTextAsync(InsertIntoTargetWithMappingResourceName);
            // Two lists come from the same columns in the same order, "[A],[B]" for the insert
            // list and "tmp.[A],tmp.[B]" for the select list, so the values line up by position.
            var columnsString = string.Join(",", columns.Select(x => $"[{x}]"));
            var selectColumnsString = string.Join(",", columns.Select(x => $"tmp.[{x}]"));
            // Placeholders: {0} target table, {1} temp table, {2} insert columns, {3} select
            // columns, {4} key column, {5} mapping table. InsertIntoTargetSqlAsync uses the first
            // four in the same order.
            var sql = string.Format(scriptText, tableName, tempTable, columnsString, selectColumnsString, pkColumn, mappingTable);
            var result = new SqlQuery(sql);
            result.AddParameter("identifier", exportIdentifier);
            return result;
        }

        public async Task<SqlQuery> InsertIntoTargetSqlAsync(string exportIdentifier, string tableName, string[] columns, string tempTable)
        {
            var scriptText = await GetEmbeddedResourceTextAsync(InsertIntoTargetResourceName);
            var columnsString = string.Join(",", columns.Select(x => $"[{x}]"));
            var selectColumnsString = string.Join(",", columns.Select(x => $"tmp.[{x}]"));
            var sql = string.Format(scriptText, tableName, tempTable, columnsString, selectColumnsString);
            var result = new SqlQuery(sql);
            result.AddParameter("identifier", exportIdentifier);
            return result;
        }

        public async Task<SqlQuery> UpdateSelfReferencesSqlAsync(string exportIdentifier, string tableName, string selfReferenceTableName, string mappingTable, string fkColumn)
        {
            var scriptText = await GetEmbeddedResourceTextAsync(UpdateSelfReferencesResourceName);
            // tableName is formatted last, into {3}, after the self-reference table, the mapping
            // table and the key column.
            var sql = string.Format(scriptText, selfReferenceTableName, mappingTable, fkColumn, tableName);
            var result = new SqlQuery(sql);
            result.AddParameter("identifier", exportIdentifier);
            return result;
        }

        public async Task<SqlQuery> CheckReferencesSqlAsync(string exportIdentifier, string fkColumn, string tempTable, string mappingTable, string referencedTable)
        {
            var scriptText = await GetEmbeddedResourceTextAsync(CheckReferencesResourceName);
            var sql = string.Format(scriptText, fkColumn, tempTable, mappingTable);
            var result = new SqlQuery(sql);
            result.AddParameter("identifier", exportIdentifier);
            result.AddParameter("tableName", referencedTable);
            return result;
        }
    }
}
