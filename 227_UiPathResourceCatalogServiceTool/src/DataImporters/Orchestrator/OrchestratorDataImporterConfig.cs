/*
 * Holds the settings for copying data from one or more Orchestrator databases into the Resource
 * Catalog database: connection strings, bulk-copy options, a cleanup flag and a batch size. Every
 * overload chains into the first constructor, which fills in defaults. Properties are get-only, so
 * values stay fixed after construction.
 */
using EFCore.BulkExtensions;
using System.Collections.Generic;
using System.Linq;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator
{
    public class OrchestratorDataImporterConfig
    {
        public OrchestratorDataImporterConfig(
            IList<string> orchestratorConnectionStrings,
            string resourceCatalogConnectionString,
            BulkConfig bulkConfig = null,
            bool cleanupEntities = false,
            int batchSize = 10000)
        {
            // Each string is passed through EnsureEncryptOption into a new list; a null list
            // throws here.
            OrchestratorConnectionStrings = orchestratorConnectionStrings.Select(cs => cs.EnsureEncryptOption()).ToList();
            ResourceCatalogConnectionString = resourceCatalogConnectionString.EnsureEncryptOption();
            // Default bulk settings: 2000 rows per bulk batch, timeout 0 (no limit), streaming on,
            // no HOLDLOCK.
            BulkConfig = bulkConfig ?? new BulkConfig() { BatchSize = 2000, BulkCopyTimeout = 0, EnableStreaming = true, WithHoldlock = false };
            CleanupEntities = cleanupEntities;
            // This is separate from BulkConfig.BatchSize; by default 10000 here versus 2000 there.
            BatchSize = batchSize;
        }

        public OrchestratorDataImporterConfig(
            IList<string> orchestratorConnectionStrings,
            string resourceCatalogConnectionString,
            BulkConfig bulkConfig) : this(orchestratorConnectionStrings, resourceCatalogConnectionString, bulkConfig, false, 10000)
        {
        }

        /// <summary>
        /// Passes null, so the default BulkConfig above applies.
        /// </summary>
        public OrchestratorDataImporterConfig(
            IList<string> orchestratorConnectionStrings,
            string resourceCatalogConnectionString,
            bool cleanupEntities) : this(orchestratorConnectionStrings, resourceCatalogConnectionString, null, cleanupEntities, 10000)
        {
        }

        public OrchestratorDataImporterConfig(
            IList<string> orchestratorConnectionStrings,
            string resourceCatalogConnectionString,
            bool cleanupEntities,
            int batchSize) : this(orchestratorConnectionStrings, resourceCatalogConnectionString, null, cleanupEntities, batchSize)
        {
        }

        public IList<string> OrchestratorConnectionStrings { get; }

        public string ResourceCatalogConnectionString { get; }

        public BulkConfig BulkConfig { get; }

        public bool CleanupEntities { get; }

        public int BatchSize { get; }
    }
}
