/*
 * Gathers the dependencies of a StorageDatabaseImporter through chained Using calls and builds one
 * importer for each import. The configuration is required. The SQL executor factory, storage
 * reader factory and logger fall back to defaults when no Using call set them. ImportDataAsync
 * builds the importer, awaits its import and returns the resulting metadata.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.Storage;

namespace UiPath.DatabaseOperations.DataMigration.Importer
{
    public class DatabaseImporterBuilder
    {
        private readonly StorageDatabaseImporterConfiguration _configuration;

        private readonly IUnitOfWorkProvider _unitOfWorkProvider;

        private readonly IImportResiliency _importResiliency;

        private ISqlExecutorFactory _sqlExecutorFactory;

        private IStorageReaderFactory _storageReaderFactory;

        private ILogger _logger;

        /// <summary>
        /// Only the configuration is null-checked; the unit of work provider and the resiliency are
        /// passed on as given.
        /// </summary>
        public DatabaseImporterBuilder(StorageDatabaseImporterConfiguration configuration, IUnitOfWorkProvider unitOfWorkProvider, IImportResiliency importResiliency)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _unitOfWorkProvider = unitOfWorkProvider;
            _importResiliency = importResiliency;
        }

        /// <summary>
        /// Each Using method returns the builder for chaining; a later call replaces the earlier
        /// value, and null leaves the default to be applied at build time.
        /// </summary>
        public DatabaseImporterBuilder UsingSqlExecutorFactory(ISqlExecutorFactory sqlExecutorFactory)
        {
            _sqlExecutorFactory = sqlExecutorFactory;
            return this;
        }

        public DatabaseImporterBuilder UsingStorageReaderFactory(IStorageReaderFactory storageReaderFactory)
        {
            _storageReaderFactory = storageReaderFactory;
            return this;
        }

        public DatabaseImporterBuilder UsingLogger(ILogger logger)
        {
            _logger = logger;
            return this;
        }

        public async Task<ImportMetadata> ImportDataAsync(
            string exportIdentifier,
            IOrderedTables targetTables,
            IEnumerable<ImportMapping> initialMappings,
            CancellationToken cancellationToken)
        {
            // A new importer is created for every call, using the values set at that moment.
            var importer = CreateImporterFormConfiguration();

            var result = await importer.ImportDataAsync(exportIdentifier, targetTables, initialMappings, cancellationToken);

            return result;
        }

        private IDatabaseImporter CreateImporterFormConfiguration()
        {
            // The defaults are written back into the fields, so later imports on this builder
            // reuse the same default instances.
            _sqlExecutorFactory ??= new DefaultSqlExecutorFactory();
            _storageReaderFactory ??= new DefaultStorageHandlerFactory();
            _logger ??= NullLogger.Instance;

            return new StorageDatabaseImporter(_configuration, _unitOfWorkProvider, _importResiliency, _sqlExecutorFactory, _storageReaderFactory, _logger);
        }
    }
}
