namespace UiPath.Platform.Ledger.Managers
{
    /// <summary>
    /// Caches one SQL builder per schema name so the cleanup text is built once per schema. The
    /// dictionary is guarded by a lock, so concurrent first calls for a new schema are safe.
    /// </summary>
    public static class LedgerCleanerQueries
    {
        private static readonly Dictionary<string, LedgerCleanerQueriesSqlBuilder> _buildersByDbSchema = new Dictionary<string, LedgerCleanerQueriesSqlBuilder>();

        public static LedgerCleanerQueriesSqlBuilder WithDbSchema(string dbSchema)
        {
            lock (_buildersByDbSchema)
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
}
