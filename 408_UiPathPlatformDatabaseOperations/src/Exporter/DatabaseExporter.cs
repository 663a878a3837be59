/*
 * Configures an export through chained Using* calls, each of which stores one dependency and
 * returns the same instance. ExportDataAsync fills any dependency that was never set with a
 * default, then builds a StorageDatabaseExporter from the stored values and hands the whole export
 * to it. The defaults are written back into the fields, so later calls reuse them unless a Using*
 * call replaces them first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;
using UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter;

public class DatabaseExporter : IDatabaseExporter
{
    private readonly DatabaseExporterOptions _options;
    private string _hashAlgorithmName;
    private Encoding _encoding;

    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private ISqlExecutorFactory _sqlExecutorFactory;
    private IStorageWriterFactory _storageWriterFactory;
    private IExportResiliency _exportResiliency;

    public DatabaseExporter(DatabaseExporterOptions options, IUnitOfWorkProvider unitOfWorkProvider)
    {
        // Only the options are checked for null. The unit of work provider is passed on unchecked.
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _unitOfWorkProvider = unitOfWorkProvider;
    }
        
    public DatabaseExporter UsingHashing(string name)
    {
        // The check runs before assignment, so a rejected name leaves the previously chosen
        // algorithm in place.
        if (!DefaultValues.Hashing.IsSupported(name))
        {
            throw new NotSupportedException("Hashing algorithm is not supported");
        }

        _hashAlgorithmName = name;
        return this;
    }

    public DatabaseExporter UsingEncoding(Encoding encoding)
    {
        _encoding = encoding;
        return this;
    }
        
    public DatabaseExporter UsingSqlExecutorFactory(ISqlExecutorFactory sqlExecutorFactory)
    {
        _sqlExecutorFactory = sqlExecutorFactory;
        return this;
    }

    public DatabaseExporter UsingWriterFactory(IStorageWriterFactory storageWriterFactory)
    {
        _storageWriterFactory = storageWriterFactory;
        return this;
    }
        
    public DatabaseExporter UsingResiliency(IExportResiliency exportResiliency)
    {
        _exportResiliency = exportResiliency;
        return this;
    }

    public async Task<ExportMetadata> ExportDataAsync(string exportIdentifier, IEnumerable<IFilteredTable> tables,
        CancellationToken cancellationToken = default)
    {
        // A new inner exporter is built on every call, so a setting changed between calls affects
        // the next export.
        return await CreateExporterFormConfiguration().ExportDataAsync(exportIdentifier, tables, cancellationToken);
    }

    /// <summary>
    /// Each null check fills only the fields that are still missing, so explicit settings always
    /// win over the defaults.
    /// </summary>
    private IDatabaseExporter CreateExporterFormConfiguration()
    {
        if (_encoding == null)
        {
            _encoding = DefaultValues.Encoding;
        }

        if (_hashAlgorithmName == null)
        {
            _hashAlgorithmName = DefaultValues.Hashing.HashingAlgorithmName;
        }

        if (_sqlExecutorFactory == null)
        {
            _sqlExecutorFactory = new DefaultSqlExecutorFactory();
        }

        if (_storageWriterFactory == null)
        {
            _storageWriterFactory = new DefaultStorageHandlerFactory();
        }

        if (_exportResiliency == null)
        {
            _exportResiliency = new NullExportResiliency();
        }
        return new StorageDatabaseExporter(_options, _unitOfWorkProvider, _sqlExecutorFactory, _storageWriterFactory, _exportResiliency, _hashAlgorithmName, _encoding);
    }
}
