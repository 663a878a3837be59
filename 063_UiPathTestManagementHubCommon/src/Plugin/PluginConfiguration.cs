/*
 * Immutable holder for a database connection string passed in at construction and stored
 * unchanged.
 */
using System.Data.Common;

namespace UiPath.TestManagementHub.Common.Plugin;

public sealed class PluginConfiguration
{
    public PluginConfiguration(string dbConnectionString)
    {
        DbConnectionString = dbConnectionString;
    }

    public string DbConnectionString { get; }
}
