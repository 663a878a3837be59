/*
 * Implements export resiliency without persistence. The record-keeping methods complete at once,
 * and InitializeAsync reports no existing export by returning null. Watermarks live only in this
 * instance's dictionary, keyed by table name, and every method ignores the export identifier.
 * DatabaseExporter falls back to this class when no resiliency is configured.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter;

internal class NullExportResiliency : IExportResiliency
{
    private readonly Dictionary<string, object> _watermarks = new();
        
    public NullExportResiliency()
    {
    }
        
    /// <summary>
    /// Returns a fresh object on each access, so watermarks set through one access are not visible
    /// through another.
    /// </summary>
    public static IExportResiliency Instance => new NullExportResiliency();
        
    public Task<ExportMetadata> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default)
    {
        return Task.FromResult<ExportMetadata>(null);
    }

    public Task InsertNewExportAsync(ExportMetadata exportMetadata, Dictionary<string, string> exportProperties, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    public Task InsertNewExportTableAsync(string exportIdentifier, TableMetadata tableMetadata, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    public Task InsertNewExportFileAsync(string exportIdentifier, ExportFile exportFile, TableMetadata parentTable, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }
        
    public Task<object> GetTableWatermarkAsync(string exportIdentifier, string tableName, Type watermarkType, CancellationToken cancellationToken = default)
    {
        // A stored value is returned whatever watermarkType asks for.
        if (_watermarks.TryGetValue(tableName, out var watermark))
        {
            return Task.FromResult(watermark);
        }

        // For a table with no stored watermark, a Guid type yields Guid.Empty and any other type
        // yields a boxed int 0, even when a long is requested.
        if (watermarkType == typeof(Guid))
        {
            return Task.FromResult<object>(Guid.Empty);
        }
            
        return Task.FromResult<object>(0);
    }

    public Task SetTableWatermarkAsync(string exportIdentifier, string tableName, object newValue, CancellationToken cancellationToken = default)
    {
        // Overwrites any earlier value. Because the key is only the table name, the same table
        // under two export identifiers shares one entry.
        _watermarks[tableName] = newValue;
        return Task.CompletedTask;

    }

    public Task CleanupAsync(string exportIdentifier, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }
}
