/*
 * Collects audit entries for one audited operation in memory and writes them, under a header
 * record, to an audit store. Entries arrive ready-made through InsertEntry, which merges repeats
 * for the same entity, or as entities that the type configuration parses into property
 * dictionaries. CommitAsync stops the timer started at construction or by Begin, copies duration,
 * primary entity id and display name onto the shared Info, adds folder paths, then saves the
 * header and the entries under its id. Because the entry list and Info change across calls,
 * inserts must come before the commit they belong to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Abp.Extensions;
using Abp.MultiTenancy;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Audit
{
    public class Auditor : IAuditor
    {
        /// <summary>
        /// Key for an entity's own tenant in a parsed property dictionary; read only when
        /// Info.UseEntityTenantId is set.
        /// </summary>
        private const string TenantId = "TenantId";
        private const string FolderPath = "FolderPath";
        private const string OrganizationUnitId = "OrganizationUnitId";

        private readonly IAuditStore _auditStore;
        private readonly Stopwatch _stopWatch;
        private readonly List<AuditorEntry> _entries;
        /// <summary>
        /// Null when the component has no configuration; when set, the header is saved under this
        /// component instead of Info.Component.
        /// </summary>
        private readonly AuditComponent? _parentComponentToReport;


        public Auditor(AuditorInfo info, IAuditorConfiguration config, IAuditStore auditStore)
        {
            Id = Guid.NewGuid().ToString();
            Info = info;
            Configuration = config;
            _stopWatch = Stopwatch.StartNew();
            _entries = new List<AuditorEntry>();
            _auditStore = auditStore;
            _parentComponentToReport = Configuration.GetConfigurationForComponent(Info.Component)?.ParentComponentToReport;
        }

        public AuditorInfo Info { get; }
        public IAuditorConfiguration Configuration { get; }

        public string Id { get; }

        public void Begin()
        {
            // Resets elapsed time to zero, so the stored duration counts from the latest Begin.
            _stopWatch.Restart();
        }

        public void InsertEntries(IEnumerable<AuditorEntry> entries)
        {
            foreach (var entry in entries)
            {
                InsertEntry(entry);
            }
        }

        /// <summary>
        /// Entries match only when both have a non-null EntityId and the same EntityName, so
        /// entries without an id are always appended. On a match the earlier entry is kept and
        /// updated: Create {Name: A} then Update {Name: B, Note: C} leaves one Create entry with
        /// Name B and Note C.
        /// </summary>
        public void InsertEntry(AuditorEntry entry)
        {
            // Defaulted before matching; a merged entry keeps the earlier entry's tenant.
            entry.TenantId = entry.TenantId ?? Info.TenantId;

            var existingEntry = _entries
                .FirstOrDefault(x => x.EntityId.HasValue && x.EntityId == entry.EntityId && x.EntityName == entry.EntityName);

            if (existingEntry != null)
            {
                // A Delete for an entity already recorded is dropped, leaving the earlier entry
                // unchanged.
                if (entry.Action == AuditAction.Delete)
                {
                    return;
                }
                else if (entry.Action == AuditAction.Update && existingEntry.Action != AuditAction.Create)
                {
                    // An Update never replaces a Create; any other earlier action becomes Update,
                    // and other incoming actions keep the earlier action but still merge values.
                    existingEntry.Action = AuditAction.Update;
                }

                // Later values overwrite earlier ones key by key; keys only in the earlier entry
                // stay.
                foreach (var key in entry.Values.Keys)
                {
                    if (existingEntry.Values.ContainsKey(key))
                    {
                        existingEntry.Values[key] = entry.Values[key];
                    }
                    else
                    {
                        existingEntry.Values.Add(key, entry.Values[key]);
                    }
                }
            }
            else
            {
                _entries.Add(entry);
            }
        }

        /// <summary>
        /// Ignored types add nothing; the action falls back to Info.Action, and null-valued
        /// properties are left out of each entry.
        /// </summary>
        public void InsertEntries<TEntity>(IEnumerable<TEntity> entities, AuditAction? action = null)
        {
            var entityType = typeof(TEntity);

            if (Configuration.ShouldIgnoreType(entityType, Info))
            {
                return;
            }

            var entityConfigurator = Configuration.GetConfigurationForType(entityType);
            var componentConfigurator = Configuration.GetConfigurationForComponent(Info.Component);

            var properties = entityConfigurator.ParseList(entities);

            // Only a lone entity takes EntityId and DisplayName from Info and can be marked
            // primary; several entities each get just their own id.
            if (entities.Count() == 1)
            {
                var entityValues = properties.FirstOrDefault()
                    ?.Where(entry => entry.Value != null)
                    .ToDictionary(entry => entry.Key, entry => entry.Value);

                var auditEntry = new AuditorEntry
                {
                    Action = action ?? Info.Action,
                    EntityName = entityConfigurator.EntityType.Name,
                    Values = entityValues,
                    EntityId = Info.EntityId,
                    DisplayName = Info.DisplayName,
                    TenantId = GetTenantId(properties.FirstOrDefault())
                };

                var entity = entities.First();

                if (componentConfigurator != null)
                {
                    // The entity's id is used, and the entry can become primary, only when Info
                    // gave no EntityId.
                    if (!auditEntry.EntityId.HasValue)
                    {
                        auditEntry.EntityId = GetEntityId(entity, componentConfigurator);

                        if (componentConfigurator.PrimaryEntityType == entityType)
                        {
                            auditEntry.IsPrimary = true;
                        }
                    }

                    // Read through the configured nested property path, and only for the
                    // configured display-name type.
                    if (auditEntry.DisplayName.IsNullOrEmpty() && componentConfigurator.DisplayNameEntityType == entityType)
                    {
                        auditEntry.DisplayName = entity.GetNestedPropertiesValue(componentConfigurator.DisplayNamePropertiesInfo)?.ToString();
                    }
                }

                _entries.Add(auditEntry);
            }
            else
            {
                // Each id comes from the entity's own Id value via GetEntityId, so a non-integer
                // id becomes null.
                foreach (var entry in properties)
                {
                    _entries.Add(new AuditorEntry
                    {
                        Action = action ?? Info.Action,
                        EntityName = entityConfigurator.EntityType.Name,
                        Values = entry.Where(x => x.Value != null).ToDictionary(x => x.Key, x => x.Value),
                        TenantId = GetTenantId(entry),
                        EntityId = GetEntityId(entry.GetValueOrDefault("Id"))
                    });
                }
            }
        }

        public async Task CommitAsync()
        {
            // With nothing to write and PersistWithoutChanges off, this returns before stopping
            // the timer or touching the store.
            if (!_entries.Any() && !Info.PersistWithoutChanges)
            {
                return;
            }

            _stopWatch.Stop();
            Info.ExecutionDuration = Convert.ToInt32(_stopWatch.ElapsedMilliseconds);

            // Runs before the header is saved so it carries the derived id and display name, and
            // before entries are written so they include folder paths.
            SetEntityIdAndDisplayName();
            await AddFolderContextAsync();

            // The component is swapped only for the header write and restored in finally, even if
            // the store throws.
            var initialComponent = Info.Component;

            try
            {
                if (_parentComponentToReport.HasValue)
                {
                    Info.Component = _parentComponentToReport.Value;
                }

                // The first commit inserts the header and keeps its returned id; a later commit on
                // the same Auditor updates that header.
                if (Info.Id == null)
                {
                    Info.Id = _auditStore.InsertInfo(Info);
                }
                else
                {
                    _auditStore.UpdateInfo(Info);
                }
            }
            finally
            {
                Info.Component = initialComponent;
            }

            await _auditStore.InsertEntriesAsync(_entries, Info.Id.Value);

            // Clearing makes a later commit write only entries inserted after this one.
            _entries.Clear();
        }

        /// <summary>
        /// A boxed long or int converts, so int 5 becomes 5L; any other value, including null or a
        /// string, gives null.
        /// </summary>
        private static long? GetEntityId(object entityId)
        {
            switch (entityId)
            {
                case long n:
                    return n;
                case int m:
                    return m;
                default:
                    return default;
            }
        }

        /// <summary>
        /// Fills only what Info lacks: the id from the first primary entry, the display name from
        /// the first entry that has one.
        /// </summary>
        private void SetEntityIdAndDisplayName()
        {
            if (!_entries.Any())
                return;

            var primaryEntity = _entries.FirstOrDefault(x => x.IsPrimary);

            if (primaryEntity != null && Info.EntityId == null)
            {
                Info.EntityId = primaryEntity.EntityId;
            }

            if (string.IsNullOrEmpty(Info.DisplayName))
            {
                var withDisplayName = _entries.FirstOrDefault(x => !string.IsNullOrEmpty(x.DisplayName));

                if (withDisplayName != null)
                {
                    Info.DisplayName = withDisplayName.DisplayName;
                }
            }
        }

        /// <summary>
        /// Applies only to components with folder context and skips entity names configured to
        /// ignore it; the store is queried once per entry that has OrganizationUnitId but no
        /// FolderPath.
        /// </summary>
        private async Task AddFolderContextAsync()
        {
            if (!_entries.Any())
                return;

            if (Configuration.HasFolderContext(Info.Component))
            {
                var entries = _entries.Where(e => !Configuration.ShouldIgnoreFolderContext(e.EntityName));

                foreach (var entry in entries)
                {
                    if (entry.Values.ContainsKey(OrganizationUnitId)
                         && !entry.Values.ContainsKey(FolderPath))
                    {
                        entry.Values.Add(FolderPath, await _auditStore.GetFolderContext());
                    }
                }
            }
        }

        /// <summary>
        /// The primary entity type reads its configured id property; any other type reads a
        /// property named Id.
        /// </summary>
        private long? GetEntityId<TEntity>(TEntity entity, IAuditorComponentConfigurator componentConfigurator)
        {
            return GetEntityId(componentConfigurator.PrimaryEntityType == typeof(TEntity)
                ? componentConfigurator.PrimaryEntityIdPropertyInfo.GetValue(entity)
                : entity.GetPropertyValue("Id"));
        }

        /// <summary>
        /// The entity's TenantId wins only when UseEntityTenantId is set and the key exists; the
        /// cast needs that value to be a boxed int or null. Otherwise Info.TenantId is used.
        /// </summary>
        private int? GetTenantId(Dictionary<string, object> entity)
        {
            if (entity != null && Info.UseEntityTenantId && entity.TryGetValue(TenantId, out var tid))
            {
                return (int?)tid;
            }

            return Info.TenantId;
        }
    }
}
