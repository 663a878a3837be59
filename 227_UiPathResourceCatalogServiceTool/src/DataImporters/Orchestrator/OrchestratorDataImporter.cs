/*
 * Runs one full import from the Orchestrator databases into the Resource Catalog database. Ledger
 * ingestion is switched off through a row in resx.Settings, the ledger is optionally emptied, and
 * then the importers run in a fixed order on a single shared EntitiesDbContext. Tenants come first
 * because their DuplicatedTenants result is passed to the folder, entity and tag importers.
 * Ingestion is switched back on only after every importer has returned.
 */
using System.Diagnostics;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using SqlParameter = Microsoft.Data.SqlClient.SqlParameter;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator;

public class OrchestratorDataImporter
{
    private readonly ILogger _logger;

    private readonly OrchestratorDataImporterConfig _settings;
    /// <summary>
    /// All importers are built from the same connection strings, bulk settings and batch size.
    /// </summary>
    private readonly FolderEntitiesImporter _folderEntitiesImporter;
    private readonly TenantEntitiesImporter _tenantEntitiesImporter;
    private readonly FoldersImporter _foldersImporter;
    private readonly TenantsImporter _tenantsImporter;
    private readonly TagsImporter _tagsImporter;
    private readonly EntityDependenciesImporter _entityDependenciesImporter;

    /// <summary>
    /// Name of the resx.Settings row that is written as "true" or "false" to switch ledger
    /// ingestion on or off.
    /// </summary>
    private const string LedgerEnabledSettingName = "Ledger.Ingestion.Enabled";

    public OrchestratorDataImporter(OrchestratorDataImporterConfig settings, ILogger logger = null)
    {
        _settings = settings;
        // With no logger passed, a console logger named "OrchestratorImporter" is used.
        _logger = logger ?? ConsoleLoggerFactory.CreateLogger("OrchestratorImporter");
        _tenantsImporter = new TenantsImporter(_settings.OrchestratorConnectionStrings, _settings.BulkConfig,
            settings.BatchSize);
        _foldersImporter = new FoldersImporter(_settings.OrchestratorConnectionStrings, _settings.BulkConfig,
            settings.BatchSize);
        _folderEntitiesImporter = new FolderEntitiesImporter(_settings.OrchestratorConnectionStrings,
            _settings.BulkConfig, settings.BatchSize);
        _tenantEntitiesImporter = new TenantEntitiesImporter(_settings.OrchestratorConnectionStrings,
            _settings.BulkConfig, settings.BatchSize);

        _tagsImporter = new TagsImporter(_settings.OrchestratorConnectionStrings,
            _settings.BulkConfig, settings.BatchSize);

        _entityDependenciesImporter = new(settings.OrchestratorConnectionStrings,
            _settings.BulkConfig, settings.BatchSize);
    }

    public async Task ImportAsync()
    {
        var sw = Stopwatch.StartNew();

        _logger.LogInformation("Batch size: {}", _settings.BatchSize);
        _logger.LogInformation("Bulk config size: {}", _settings.BulkConfig.BatchSize);
        _logger.LogInformation("Cleanup entities: {}", _settings.CleanupEntities);

        await using var tagsDbContext = new EntitiesDbContext(_settings.ResourceCatalogConnectionString);
        // The timeout is in seconds and applies to commands sent through Database on this context,
        // such as the raw SQL below.
        tagsDbContext.Database.SetCommandTimeout(600);

        // Ingestion is turned off before any data changes.
        await ToggleLedgerIngestionAsync(tagsDbContext, false);

        if (_settings.CleanupEntities)
        {
            // Runs only when CleanupEntities is set, and before the importers, so the ledger is
            // empty when they start.
            await DeleteLedgerAsync(tagsDbContext);
        }

        // The tenant phase has to run first, since its DuplicatedTenants set filters every later
        // phase except entity dependencies.
        var tenantImportResult = await _tenantsImporter.ImportAsync(tagsDbContext);
        await _foldersImporter.ImportAsync(tagsDbContext, tenantImportResult.DuplicatedTenants);
        await _folderEntitiesImporter.ImportAsync(tagsDbContext, tenantImportResult.DuplicatedTenants);
        await _tenantEntitiesImporter.ImportAsync(tagsDbContext, tenantImportResult.DuplicatedTenants);
        await _tagsImporter.ImportAsync(tagsDbContext, tenantImportResult.DuplicatedTenants);
        // Dependencies run last, after the entities they refer to have been imported.
        await _entityDependenciesImporter.ImportAsync(tagsDbContext);

        // This line is reached only when every step above completes; if one throws, the setting
        // keeps the value "false".
        await ToggleLedgerIngestionAsync(tagsDbContext, true);

        sw.Stop();

        _logger.LogInformation("Done in {}ms..", sw.ElapsedMilliseconds);
    }

    private async Task DeleteLedgerAsync(EntitiesDbContext tagsDbContext)
    {
        // No WHERE clause, so every ledger row is removed.
        const string sql = "DELETE FROM [resx].[Ledger]";
        await LoggingHelpers.TimedExecution(_logger, "ResourceCatalog: Cleaning up ledger", async () =>
        {
            await tagsDbContext.Database.ExecuteSqlRawAsync(sql);
        });
    }

    private async Task ToggleLedgerIngestionAsync(EntitiesDbContext tagsDbContext, bool enabled)
    {
        // Upsert: the setting row is inserted on the first run and updated after that, so the call
        // can be repeated without adding duplicate rows.
        const string sql = @"
            IF NOT EXISTS (SELECT 1 FROM [resx].[Settings] WHERE Name = @name)
                INSERT INTO [resx].[Settings](Name, Value) VALUES(@name, @value)
            ELSE
                UPDATE [resx].[Settings] SET [Value] = @value WHERE [Name] = @name
            ";

        var name = new SqlParameter("@name", LedgerEnabledSettingName);
        // The value is stored as lowercase text, not as a bit.
        var value = new SqlParameter("@value", enabled ? "true" : "false");

        await tagsDbContext.Database.ExecuteSqlRawAsync(sql, name, value);

        _logger.LogInformation("ResourceCatalog: Ledger ingestion {}. {}", enabled ? "enabled" : "disabled",
            DateTime.UtcNow);
    }
}
