namespace UiPath.Platform.Ledger.Managers
{
    /// <summary>
    /// Caches one SQL builder per schema name so the cleanup text is built once per schema. The
    /// dictionary has no locking, so concurrent first calls for a new schema may race.
    /// </summary>
    public static class LedgerCleanerQueries
    {
        private static readonly Dictionary<string, LedgerCleanerQueriesSqlBuilder> _buildersByDbSchema = new Dictionary<string, LedgerCleanerQueriesSqlBuilder>();

        public static LedgerCleanerQueriesSqlBuilder WithDbSchema(string dbSchema)
        {
            if (!_buildersByDbSchema.TryGetValue(dbSchema, out LedgerCleanerQueriesSqlBuilder builder))
            {
                builder = new LedgerCleanerQueriesSqlBuilder(dbSchema);
                _buildersByDbSchema[dbSchema] = builder;
            }

            return builder;
        }
    }
}
