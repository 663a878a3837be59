/*
 * Collects the collaborators for a storage-based database export through chained Using* calls,
 * then builds a StorageDatabaseExporter and runs it in ExportDataAsync. Options are required at
 * construction, and every other dependency is optional. Any dependency left unset is filled with a
 * default the first time an export runs. Because those defaults are written back into the fields,
 * repeated exports through one builder share the same default executor, writer and resiliency
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.DatabaseOperations.DataMigration.Abstractions;
using UiPath.DatabaseOperations.DataMigration.Exporter;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.DatabaseOperations.DataMigration.Storage;

namespace UiPath.DatabaseOperations.DataMigration.Exporter
{
    public class DatabaseExporterBuilder
    {
        private readonly StorageDatabaseExporterOptions _options;
        private Encoding? _encoding;
        private readonly IUnitOfWorkProvider? _unitOfWorkProvider;
        private ISqlExecutorFactory? _sqlExecutorFactory;
        private IStorageWriterFactory? _storageWriterFactory;
        private IExportResiliency? _exportResiliency;
        private ILogger? _logger;

        public DatabaseExporterBuilder(StorageDatabaseExporterOptions options, IUnitOfWorkProvider? unitOfWorkProvider)
        {
            // Null options fail here immediately, while a null unit-of-work provider is accepted
            // and passed on unchanged to the exporter.
            _options = options ?? throw new ArgumentNullException(nameof(options));
            _unitOfWorkProvider = unitOfWorkProvider;
        }

        public DatabaseExporterBuilder UsingEncoding(Encoding encoding)
        {
            _encoding = encoding;
            return this;
        }

        public DatabaseExporterBuilder UsingSqlExecutorFactory(ISqlExecutorFactory sqlExecutorFactory)
        {
            _sqlExecutorFactory = sqlExecutorFactory;
            return this;
        }

        public DatabaseExporterBuilder UsingWriterFactory(IStorageWriterFactory storageWriterFactory)
        {
            _storageWriterFactory = storageWriterFactory;
            return this;
        }

        /// <summary>
        /// Without this call, watermarks live only in an in-memory store created for this builder.
        /// </summary>
        public DatabaseExporterBuilder UsingResiliency(IExportResiliency exportResiliency)
        {
            _exportResiliency = exportResiliency;
            return this;
        }

        public DatabaseExporterBuilder UsingLogger(ILogger logger)
        {
            _logger = logger;
            return this;
        }

        public async Task<ExportMetadata> ExportDataAsync(
            string exportIdentifier,
            IEnumerable<IFilteredTable> tables,
            CancellationToken cancellationToken = default)
        {
            // A fresh exporter is built on every call, but from the same fields, so settings
            // changed between calls take effect on the next export.
            var exporter = CreateExporterFormConfiguration();

            return await exporter.ExportDataAsync(exportIdentifier, tables, cancellationToken);
        }
        /// <summary>
        /// Calling a Using* method with null does not break the export: the ??= assignments treat
        /// the null as unset and substitute the default.
        /// </summary>
        private IDatabaseExporter CreateExporterFormConfiguration()
        {
            _encoding ??= DefaultValues.Encoding;
            _sqlExecutorFactory ??= new DefaultSqlExecutorFactory();
            _storageWriterFactory ??= new DefaultStorageHandlerFactory();
            _exportResiliency ??= new InMemoryExportResiliency();
            _logger ??= Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
            return new StorageDatabaseExporter(_options, _unitOfWorkProvider, _sqlExecutorFactory, _storageWriterFactory, _exportResiliency, _logger);
        }
    }
}
