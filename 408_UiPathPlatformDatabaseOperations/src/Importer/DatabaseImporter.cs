/*
 * Collects the collaborators an import needs through chained Using calls, then hands the whole
 * import to a StorageDatabaseImporter built at call time. The configuration is required at
 * construction. The SQL executor factory, storage handler resolver and logger are optional and
 * receive default instances when left unset. Using calls take effect only if they come before
 * ImportDataAsync.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    public class DatabaseImporter : IDatabaseImporter
    {
        private readonly StorageDatabaseImporterConfiguration _configuration;
        private readonly IUnitOfWorkProvider _unitOfWorkProvider;
        private readonly IImportResiliency _importResiliency;
        /// <summary>
        /// These stay null until a Using call sets them or the first import fills them with
        /// defaults.
        /// </summary>
        private ISqlExecutorFactory _sqlExecutorFactory;
        private IStorageHandlerResolver _storageHandlerResolver;
        private ILogger _logger;

        public DatabaseImporter(StorageDatabaseImporterConfiguration configuration,
            IUnitOfWorkProvider unitOfWorkProvider,
            IImportResiliency importResiliency)
        {
            _configuration = configuration ?? throw new System.ArgumentNullException(nameof(configuration));
            _unitOfWorkProvider = unitOfWorkProvider;
            _importResiliency = importResiliency;
        }

        /// <summary>
        /// Each Using method returns the same instance so calls can be chained.
        /// </summary>
        public DatabaseImporter UsingSqlExecutorFactory(ISqlExecutorFactory sqlExecutorFactory)
        {
            _sqlExecutorFactory = sqlExecutorFactory;
            return this;
        }

        public DatabaseImporter UsingStorageHandlerFactory(IStorageHandlerResolver storageHandlerResolver)
        {
            _storageHandlerResolver = storageHandlerResolver;
            return this;
        }

        public DatabaseImporter UsingLogger(ILogger logger)
        {
            _logger = logger;
            return this;
        }

        public async Task ImportDataAsync(string exportIdentifier, IOrderedTables targetTables, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken = default)
        {
            // Builds a fresh StorageDatabaseImporter on every call, so changes made through the
            // Using methods between imports apply to the next import.
            await CreateImporterFormConfiguration().ImportDataAsync(exportIdentifier, targetTables, initialMappings, cancellationToken);
        }
        
        private IDatabaseImporter CreateImporterFormConfiguration()
        {
            // Defaults are written back into the fields, so later imports reuse these instances
            // instead of creating new ones.
            _sqlExecutorFactory ??= new DefaultSqlExecutorFactory();
            _storageHandlerResolver ??= new DefaultStorageHandlerFactory();
            _logger ??= new NullLogger();

            return new StorageDatabaseImporter(_configuration, _unitOfWorkProvider, _importResiliency, _sqlExecutorFactory, _storageHandlerResolver, _logger);
        }
    }
}
