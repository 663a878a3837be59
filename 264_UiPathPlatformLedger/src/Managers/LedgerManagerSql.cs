using System.Data.Common;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Managers;

/// <summary>
/// This is the <see cref="LedgerManagerSql"/> class, which is the .NET SqlClient implementation of the <see cref="LedgerManagerSqlBase"/>.
/// </summary>
public sealed class LedgerManagerSql : LedgerManagerSqlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LedgerManagerSql"/> class with a provided
    /// <see cref="ILogger{LedgerManagerSql}"/> instance.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public LedgerManagerSql(ILogger<LedgerManagerSql> logger) : base(logger, SqlClientFactory.Instance)
    {
    }
}
