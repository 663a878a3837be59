/*
 * Binds the shared ledger cleaner logic to Microsoft.Data.SqlClient by passing
 * SqlClientFactory.Instance to the base class. The constructors differ only in which logger and
 * telemetry provider they supply.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Managers;

public sealed class LedgerCleanerSql : LedgerCleanerSqlBase
{
    /// <summary>
    /// With no logger given, log output goes to the no-op NullLogger.
    /// </summary>
    public LedgerCleanerSql() : base(NullLogger<LedgerCleanerSql>.Instance, SqlClientFactory.Instance)
    {
    }

    public LedgerCleanerSql(ILogger<LedgerCleanerSql> logger) : base(logger, SqlClientFactory.Instance)
    {
    }

    public LedgerCleanerSql(ILogger<LedgerCleanerSql> logger, ILedgerTelemetryProvider ledgerTelemetryProvider) : base(logger,
        SqlClientFactory.Instance, ledgerTelemetryProvider)
    {
    }
}
