/*
 * Shared base for the SQL builders. It holds the column list used to select ledger rows and
 * escapes the schema name once, so it can be embedded in bracketed identifiers.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.Ledger.Managers;

namespace UiPath.Platform.Ledger.Managers
{
    public abstract class LedgerQueriesSqlBuilderBase
    {
        private static readonly List<string> LedgerColumnsList = new List<string>
        {
            "LedgerId",
            "EntityId",
            "EntityName",
            "CorrelationId",
            "CustomData",
            "State",
            "CreationTime",
            "TenantId",
            "EventName",
            "TenantKey",
            "UserKey",
            "AccountKey",
            "PartitionId"
        };

        internal static readonly string LedgerTableFieldNames = string.Join(", ", LedgerColumnsList);
        internal static readonly string LedgerDeletedTableFieldNames = string.Join(", ", LedgerColumnsList.Select(x => "DELETED." + x));

        public LedgerQueriesSqlBuilderBase(string dbSchema)
        {
            DbSchema = EscapeIdentifier(dbSchema);
        }

        protected string DbSchema { get; }

        /// <summary>
        /// Doubles every closing bracket so a name can sit inside [ ]: a]b becomes a]]b, which
        /// gives [a]]b]. Null yields an empty string.
        /// </summary>
        protected static string EscapeIdentifier(string value) => value?.Replace("]", "]]") ?? string.Empty;
    }
}
