/*
 * Registers the partition move services as scoped in a dependency injection container: the
 * database replicator and cleaner, plus the table replicator, table cleaner and watermark cleaner
 * they depend on. It returns the same collection so calls can be chained.
 */
using UiPath.Platform.Partition.Move.Sql.Interface;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.Platform.Partition.Move.Sql;

public static class PartitionMoveServiceCollectionExtensions
{
    public static IServiceCollection AddUiPathPartitionMoveLibrary(this IServiceCollection services)
    {
        services.AddScoped<ITableReplicator, TableReplicator>();
        services.AddScoped<ITableCleaner, TableCleaner>();
        services.AddScoped<IWatermarkCleaner, WatermarkCleaner>();
        services.AddScoped<ISqlDatabaseReplicator, SqlDatabaseReplicator>();
        services.AddScoped<ISqlDatabaseCleaner, SqlDatabaseCleaner>();
        return services;
    }
}
