/*
 * Applies per-scope SQL Server session settings to connections that Entity Framework opens.
 * ApplyDbConnectionSettingsScope pushes a link onto a chain held in an AsyncLocal, and disposing
 * the returned object pops it, so scopes nest and flow with the async call context. The
 * Interceptor, built by CreateConnectionInterceptor, acts on two connection events. After the
 * connection string is read, it may rewrite ApplicationIntent from the chain. After a connection
 * opens, it runs one batch of SET statements built from the chain, plus a READ UNCOMMITTED
 * isolation level for UiPathDbContext work outside an ambient transaction.
 */
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using System.Transactions;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Services.Configuration;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Helpers
{
    public class DbConnectionSettingsProvider : IDbConnectionSettingsProvider, ITransientDependency
    {
        /// <summary>
        /// Static and AsyncLocal, so all instances share the chain but each async flow sees its own
        /// current link; a value set inside an awaited child flow does not flow back to the caller.
        /// </summary>
        private static AsyncLocal<SettingsChain> _settingsChain = new AsyncLocal<SettingsChain>();

        private readonly DatabaseSettings _databaseSettings;

        public DbConnectionSettingsProvider(IOptions<DatabaseSettings> databaseSettings)
        {
            _databaseSettings = databaseSettings.Value;
        }

        /// <summary>
        /// The isolation-level flag is captured once here; the interceptor does not read
        /// DatabaseSettings again afterwards.
        /// </summary>
        public static IDbConnectionInterceptor CreateConnectionInterceptor(DatabaseSettings databaseSettings)
        {
            return new Interceptor(databaseSettings.SetDefaultIsolationLevelOnDbConnection);
        }

        /// <summary>
        /// Builds this scope's SET statements; for example a LockTimeout of 5 seconds gives "SET
        /// LOCK_TIMEOUT 5000;", and a DeadlockPriority value is written as-is. The returned
        /// disposable pops the top of the chain, whichever link that is, so nested scopes must be
        /// disposed in reverse order of creation.
        /// </summary>
        public IDisposable ApplyDbConnectionSettingsScope(DbConnectionSettings settings)
        {
            var sqlParts = new List<string>();
            if (settings.LockTimeout.HasValue)
            {
                sqlParts.Add($"SET LOCK_TIMEOUT {settings.LockTimeout.Value.TotalMilliseconds};");
            }

            if (settings.DeadlockPriority.HasValue)
            {
                sqlParts.Add($"SET DEADLOCK_PRIORITY {settings.DeadlockPriority.Value};");
            }

            // If neither setting nor ReadIntent is given, nothing is pushed and the scope has no
            // effect.
            if (sqlParts.Any() || settings.ReadIntent != null)
            {
                // HonorReadIntentRequests is captured into the new link, so each link decides on
                // its own whether its ReadIntent is used.
                PushSettings(sqlParts.ToArray(), settings.ReadIntent, _databaseSettings.HonorReadIntentRequests);
                return new Abp.DisposeAction(PopSettings);
            }

            return Abp.DisposeAction.Empty;
        }

        /// <summary>
        /// Called from ConnectionStringGot; with no active scope the connection string is left
        /// untouched. The cast relies on the interceptor having checked for SqlConnection first.
        /// </summary>
        internal static void ApplyConnectionString(DbConnection connection)
        {
            var chain = _settingsChain.Value;
            if (chain == null)
            {
                return;
            }

            chain.ApplyConnectionSettings((SqlConnection)connection);
        }

        /// <summary>
        /// The isolation line is added only when at least one attached context is a
        /// UiPathDbContext, the flag is on and there is no System.Transactions ambient transaction,
        /// so work inside a TransactionScope keeps its own isolation. The "== true" check treats a
        /// null DbContexts sequence as false. Chain settings follow the isolation line, and no
        /// command is sent when the builder stays empty.
        /// </summary>
        internal static void Opened(DbConnection connection, IEnumerable<DbContext> dbContexts, bool defaultIsolationLevelOnDbConnection)
        {
            StringBuilder commandTextBuilder = null;
            if (dbContexts?.Any(dbx => dbx is UiPathDbContext) == true &&
                defaultIsolationLevelOnDbConnection &&
                Transaction.Current == null)
            {
                commandTextBuilder = new StringBuilder();
                commandTextBuilder.AppendLine("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;");
            }

            var settings = _settingsChain.Value;
            if (settings != null)
            {
                commandTextBuilder = commandTextBuilder ?? new StringBuilder();
                settings.AppendSettings(commandTextBuilder);
            }

            if (commandTextBuilder?.Length > 0)
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = commandTextBuilder.ToString();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The new link points at the current one, forming a stack, so the enclosing scope is kept
        /// rather than replaced.
        /// </summary>
        private static void PushSettings(string[] settings, bool? readIntent, bool honorReadIntentRequests)
        {
            var outerScope = _settingsChain.Value;

            _settingsChain.Value = new SettingsChain(honorReadIntentRequests)
            {
                Settings = settings,
                OuterScope = outerScope,
                ReadIntent = readIntent
            };
        }

        /// <summary>
        /// With an empty chain this leaves the value null rather than throwing.
        /// </summary>
        private static void PopSettings()
        {
            _settingsChain.Value = _settingsChain.Value?.OuterScope;
        }

        /// <summary>
        /// One link per active scope: Settings and ReadIntent belong to that scope only, and
        /// OuterScope leads to the enclosing one.
        /// </summary>
        private class SettingsChain
        {
            private readonly bool _honorReadIntentRequests;

            public SettingsChain(bool honorReadIntentRequests)
            {
                _honorReadIntentRequests = honorReadIntentRequests;
            }

            public string[] Settings { get; set; }

            public bool? ReadIntent { get; set; }

            public SettingsChain OuterScope { get; set; }

            /// <summary>
            /// The innermost link that has a ReadIntent and honors it decides the outcome;
            /// otherwise the request passes outward. For example, with outer ReadIntent true and
            /// inner null, the outer link sets ApplicationIntent to ReadOnly. If no link qualifies,
            /// the string is not modified.
            /// </summary>
            internal void ApplyConnectionSettings(SqlConnection connection)
            {
                if (ReadIntent.HasValue && _honorReadIntentRequests)
                {
                    var builder = new SqlConnectionStringBuilder(connection.ConnectionString)
                    {
                        ApplicationIntent = ReadIntent == true ? ApplicationIntent.ReadOnly : ApplicationIntent.ReadWrite
                    };
                    connection.ConnectionString = builder.ConnectionString;
                }
                else
                {
                    OuterScope?.ApplyConnectionSettings(connection);
                }
            }

            /// <summary>
            /// Recurses to the outer links first, so inner scopes' SET statements come later in the
            /// batch and override an outer value of the same setting.
            /// </summary>
            internal void AppendSettings(StringBuilder sqlTextBuilder)
            {
                OuterScope?.AppendSettings(sqlTextBuilder);

                if (Settings != null)
                {
                    foreach (string setting in Settings)
                    {
                        sqlTextBuilder.AppendLine(setting);
                    }
                }
            }
        }

        /// <summary>
        /// Only ConnectionStringGot and Opened do any work; the other members are empty because
        /// IDbConnectionInterceptor requires them.
        /// </summary>
        private class Interceptor : IDbConnectionInterceptor
        {
            private readonly bool _setDefaultIsolationLevelOnDbConnection;

            public Interceptor(bool setDefaultIsolationLevelOnDbConnection)
            {
                _setDefaultIsolationLevelOnDbConnection = setDefaultIsolationLevelOnDbConnection;
            }

            public void BeganTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext)
            {
            }

            public void BeginningTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext)
            {
            }

            public void Closed(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
            {
            }

            public void Closing(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
            {
            }

            public void ConnectionStringGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
            }

            /// <summary>
            /// Connections that are not SqlConnection are ignored here and in Opened.
            /// </summary>
            public void ConnectionStringGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
                if (connection is SqlConnection)
                {
                    ApplyConnectionString(connection);
                }
            }

            public void ConnectionStringSet(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext)
            {
            }

            public void ConnectionStringSetting(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext)
            {
            }

            public void ConnectionTimeoutGetting(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext)
            {
            }

            public void ConnectionTimeoutGot(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext)
            {
            }

            public void DatabaseGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
            }

            public void DatabaseGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
            }

            public void DataSourceGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
            }

            public void DataSourceGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
            }

            public void Disposed(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
            {
            }

            public void Disposing(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
            {
            }

            public void EnlistedTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext)
            {
            }

            public void EnlistingTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext)
            {
            }

            /// <summary>
            /// Passes along the contexts attached to this interception and the flag captured at
            /// construction.
            /// </summary>
            public void Opened(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
            {
                if (connection is SqlConnection)
                {
                    DbConnectionSettingsProvider.Opened(connection, interceptionContext.DbContexts, _setDefaultIsolationLevelOnDbConnection);
                }
            }

            public void Opening(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
            {
            }

            public void ServerVersionGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
            }

            public void ServerVersionGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext)
            {
            }

            public void StateGetting(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext)
            {
            }

            public void StateGot(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext)
            {
            }
        }
    }
}
