/*
 * Concrete SQL ledger manager that fixes the database factory to SqlClientFactory and fills in a
 * null logger and the null telemetry provider when they are not supplied. When resolved from a
 * container, the longest constructor whose parameters can be resolved is used.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Managers;

public sealed class LedgerManagerSql : LedgerManagerSqlBase
{
    public LedgerManagerSql()
        : base(NullLogger<LedgerManagerSql>.Instance, SqlClientFactory.Instance, NullTelemetryProvider.Instance)
    { }

    public LedgerManagerSql(ILogger<LedgerManagerSql> logger)
        : base(logger, SqlClientFactory.Instance, NullTelemetryProvider.Instance)
    { }
    
    public LedgerManagerSql(ILogger<LedgerManagerSql> logger, ILedgerTelemetryProvider ledgerTelemetryProvider)
        : base(logger, SqlClientFactory.Instance, ledgerTelemetryProvider)
    { }
}
