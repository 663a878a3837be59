/*
 * Copies tag data from one or more Orchestrator databases into the resource catalog store, adding
 * only rows that are not already there. ImportAsync runs every tag query across the Orchestrator
 * connections through GetOrchestratorTagsAsync and merges the results into one map from tag to
 * tagged entities. It then loads the stored tags, labels, values, entities and links into
 * in-memory dictionaries. Missing rows are bulk-inserted in a fixed order: tags, labels, values,
 * then entity-tag links. Tags and labels are reloaded after their inserts because the later steps
 * need their database ids.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using EFCore.BulkExtensions;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator
{
    /// <summary>
    /// Reconciles Orchestrator tags with the catalog's Tag, TagLabel, TagValue and EntityTag
    /// tables; rows that are already stored are never updated, only missing ones are added.
    /// </summary>
    public class TagsImporter : BaseOrchestratorImporter
    {
        /// <summary>
        /// Passes the connection strings, bulk settings and batch size to the base importer, which
        /// owns Logger, BulkConfig, ProgressLogger and the batching and connection helpers.
        /// </summary>
        public TagsImporter(IList<string> orchestratorConnectionStrings, EFCore.BulkExtensions.BulkConfig bulkConfig, int batchSize)
            : base(orchestratorConnectionStrings, bulkConfig, batchSize, null)
        {
        }

        /// <summary>
        /// Tags whose tenant is in duplicatedTenants are dropped during loading, so no labels,
        /// values or links are created for those tenants.
        /// </summary>
        public async Task ImportAsync(EntitiesDbContext tagsDbContext, HashSet<Guid> duplicatedTenants)
        {
            Logger.LogInformation("ResourceCatalog: Starting to import orchestrator tags");
            // Key is the full tag identity, including its display text and type; the value lists
            // every entity carrying that tag across all queries.
            var allOrchTags = new Dictionary<TagInfo, List<EntityInfo>>();
            // Each query is keyed by an entity type name, which ends up in EntityInfo and in the
            // log messages.
            foreach (var tagsQuery in Queries.TagsQueries)
            {
                await LoggingHelpers.TimedExecution(
                    Logger,
                    $"Orchestrator: Load {tagsQuery.Key} tags",
                    async () =>
                    {
                        var orchTags = await GetOrchestratorTagsAsync(tagsQuery.Value, tagsQuery.Key, duplicatedTenants);
                        foreach (var orchTag in orchTags)
                        {
                            // One TagInfo can come back from several queries, for example once for
                            // one entity type and once for another. Merging appends the entity
                            // lists, so the tag ends up with entities [A] and [B] combined as [A,
                            // B] rather than keeping one list.
                            if (allOrchTags.ContainsKey(orchTag.Key))
                            {
                                allOrchTags[orchTag.Key].AddRange(orchTag.Value);
                            }
                            else
                            {
                                allOrchTags.Add(orchTag.Key, orchTag.Value);
                            }
                        }
                    });
            }

            Logger.LogInformation("ResourceCatalog: Getting existing tags");
            // ToDictionaryAsync throws if the stored rows contain two entries with the same
            // composite key, so the import depends on those keys being unique in the database.
            var existingTags = await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Load existing tags",
                async () => await tagsDbContext.Tags
                    .ToDictionaryAsync(k => (
                        k.AccountKey,
                        k.TenantKey,
                        k.NormalizedName,
                        k.NormalizedValue
                    )));

            var existingTagLabels = await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Load existing tag label",
                async () => await tagsDbContext.TagLabels
                    .ToDictionaryAsync(k => (
                        k.AccountKey,
                        k.TenantKey,
                        k.NormalizedName,
                        k.Type
                    )));

            // These stored values are not reloaded after new values are inserted, because no later
            // step reads them.
            var existingTagValues = await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Load existing tag values",
                async () => await tagsDbContext.TagValues
                    .ToDictionaryAsync(k => (
                        k.AccountKey,
                        k.TenantKey,
                        k.NormalizedValue,
                        k.TagLabelId
                    )));

            // Entities are keyed by their external Guid, which matches the entity id read from
            // Orchestrator; links use the entity's database Id instead.
            var existingEntities = await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Load existing entities",
                async () => await tagsDbContext.Entities
                    .ToDictionaryAsync(k => k.EntityKey));

            // This dictionary is filled further as links are queued, and that stops the same link
            // from being queued twice.
            var existingEntityTags = await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Load existing entity tags",
                async () => await tagsDbContext.EntityTags
                    .ToDictionaryAsync(k => (
                        k.EntityId,
                        k.TagId
                    )));

            // Add missing Tags before tag links are being computed
            await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Find and add missing Tags",
                async () =>
                {
                    await AddMissingTagsAsync(tagsDbContext, allOrchTags, existingTags);
                    // The reload is needed because the bulk insert does not put the new rows into
                    // existingTags. Without it, the Single lookup in AddMissingEntityTagsAsync
                    // would throw for each newly added tag.
                    existingTags = await tagsDbContext.Tags.ToDictionaryAsync(k => (
                        k.AccountKey,
                        k.TenantKey,
                        k.NormalizedName,
                        k.NormalizedValue
                    ));
                });

            // Labels must exist before values, because each new TagValue stores its label's Id.
            Logger.LogInformation("ResourceCatalog: Find and add missing tag labels");
            await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Find and add missing tag label",
                async () =>
                {
                    await AddMissingTagLabelsAsync(tagsDbContext, allOrchTags, existingTagLabels);
                    // After this reload, every Value-type tag in allOrchTags has a matching label,
                    // so the Single lookup for value creation finds exactly one.
                    existingTagLabels = await tagsDbContext.TagLabels.ToDictionaryAsync(k => (
                        k.AccountKey,
                        k.TenantKey,
                        k.NormalizedName,
                        k.Type
                    ));
                });

            // Add missing Tag Values before tag links are being computed
            await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Find and add missing tag values",
                async () => await AddMissingTagValuesAsync(tagsDbContext, allOrchTags, existingTagLabels, existingTagValues));

            // Runs last because it needs the Ids of both the tags and the entities.
            await LoggingHelpers.TimedExecution(
                Logger,
                "ResourceCatalog: Find and add missing tag links",
                async () => await AddMissingEntityTagsAsync(tagsDbContext, allOrchTags, existingTags, existingEntities, existingEntityTags));

            Logger.LogInformation("ResourceCatalog: Tags import finished");
        }

        private async Task AddMissingEntityTagsAsync(
            EntitiesDbContext tagsDbContext,
            Dictionary<TagInfo, List<EntityInfo>> allOrchTags,
            Dictionary<(Guid AccountKey, Guid? TenantKey, string NormalizedName, string NormalizedValue), Tag> existingTags,
            Dictionary<Guid, Entity> existingEntities,
            Dictionary<(long EntityId, long TagId), EntityTag> existingEntityTags)
        {
            // Collected in memory first and inserted in batches at the end, so a failure in one
            // lookup stops the step before any link is written.
            var entityTagsToAdd = new List<EntityTag>();
            // Entity keys already reported as missing, so each absent entity is warned about only
            // once however many tags point at it.
            var missingEntities = new HashSet<Guid>();

            foreach (var orchTag in allOrchTags)
            {
                // This is a linear scan over all tags, run once per imported tag. Single throws if
                // no tag matches; DisplayName variants share one stored tag, so exactly one does.
                // This step relies on the reload done after AddMissingTagsAsync.
                var tag = existingTags.Single(
                    t =>
                        t.Key.AccountKey == orchTag.Key.AccountKey &&
                        t.Key.TenantKey == orchTag.Key.TenantKey &&
                        t.Key.NormalizedName == orchTag.Key.NormalizedName &&
                        t.Key.NormalizedValue == orchTag.Key.NormalizedValue).Value;

                foreach (var orchEntity in orchTag.Value)
                {
                    // Entities that Orchestrator references but the catalog does not hold are
                    // skipped. Their links are not created here.
                    if (!existingEntities.TryGetValue(orchEntity.Key, out var existingEntity))
                    {
                        if (!missingEntities.Contains(orchEntity.Key))
                        {
                            Logger.LogWarning("ResourceCatalog: Entity of type {} ({}) not found!", orchEntity.Name, orchEntity.Key);
                            missingEntities.Add(orchEntity.Key);
                        }

                        continue;
                    }

                    // Links already stored or already queued in this run are skipped, so two
                    // TagInfo keys that resolve to the same tag and entity are queued once.
                    if (!existingEntityTags.ContainsKey((
                        existingEntity.Id,
                        tag.Id
                    )))
                    {
                        entityTagsToAdd.Add(new EntityTag()
                        {
                            EntityId = existingEntity.Id,
                            AccountKey = orchTag.Key.AccountKey,
                            TenantKey = orchTag.Key.TenantKey,
                            TagId = tag.Id,
                        });
                        // entityTagsToAdd[^1] is the EntityTag just appended, and it is recorded
                        // as the value for its (EntityId, TagId) key.
                        existingEntityTags.Add((existingEntity.Id, tag.Id), entityTagsToAdd[^1]);
                    }
                }
            }

            await ExecuteInBatchesAsync(
                entityTagsToAdd,
                async batch => await tagsDbContext.BulkInsertAsync(batch, BulkConfig, ProgressLogger),
                "Tag links insert",
                "ResourceCatalog:");

            // The count only covers links queued in this run; entities skipped as missing are not
            // counted.
            Logger.LogInformation("ResourceCatalog: Found {} missing tag links", entityTagsToAdd.Count);
        }

        private async Task AddMissingTagValuesAsync(
            EntitiesDbContext tagsDbContext,
            Dictionary<TagInfo, List<EntityInfo>> allOrchTags,
            Dictionary<(Guid AccountKey, Guid? TenantKey, string NormalizedName, TagType Type), TagLabel> existingTagLabels,
            Dictionary<(Guid AccountKey, Guid? TenantKey, string NormalizedValue, long TagLabelId), TagValue> existingTagValues)
        {
            // Only tags with a non-blank value get a TagValue row. Label-only tags stop at
            // TagLabel.
            var tagValuesToAdd = allOrchTags
                .Where(t => t.Key.Type == TagType.Value)
                .Select(t =>
                {
                    // Single fails if no label matches, so this step depends on
                    // AddMissingTagLabelsAsync and the reload that follows it. Matching on Type
                    // too keeps a Value label apart from a Label label with the same name.
                    var tagLabel = existingTagLabels.Single(
                        tl =>
                            tl.Key.AccountKey == t.Key.AccountKey &&
                            tl.Key.TenantKey == t.Key.TenantKey &&
                            tl.Key.NormalizedName == t.Key.NormalizedName &&
                            tl.Key.Type == t.Key.Type).Value;

                    // A Guid and timestamp are created for every candidate, including ones that
                    // the filters below then discard.
                    return new TagValue
                    {
                        Key = Guid.NewGuid(),
                        TagLabelId = tagLabel.Id,
                        DisplayValue = t.Key.DisplayValue ?? string.Empty,
                        NormalizedValue = t.Key.NormalizedValue,
                        AccountKey = t.Key.AccountKey,
                        TenantKey = t.Key.TenantKey,
                        Timestamp = DateTime.UtcNow,
                    };
                })
                .DistinctBy(t => (t.AccountKey, t.TenantKey, t.NormalizedValue, t.TagLabelId))
                .Where(t => !existingTagValues.ContainsKey((
                    t.AccountKey,
                    t.TenantKey,
                    t.NormalizedValue,
                    t.TagLabelId
                )))
                .ToList();

            // Runs only the insert. existingTagValues is not updated with these rows.
            await ExecuteInBatchesAsync(
                tagValuesToAdd,
                async batch => await tagsDbContext.BulkInsertAsync(batch, BulkConfig, ProgressLogger),
                "Tag values insert",
                "ResourceCatalog:");

            Logger.LogInformation("ResourceCatalog: Found {} missing tag values", tagValuesToAdd.Count);
        }

        /// <summary>
        /// The query must return seven columns in this order: account key text, tenant key text,
        /// display value, display name, tag name, tag value, and the entity Guid. Guid.Parse and
        /// the string casts throw if the first two columns are null or not in Guid format.
        /// </summary>
        private async Task<Dictionary<TagInfo, List<EntityInfo>>> GetOrchestratorTagsAsync(string query,
            string entityType,
            HashSet<Guid> excludedTenants)
        {
            var result = new Dictionary<TagInfo, List<EntityInfo>>();
            // Runs the query once per Orchestrator connection and gives one list of (entity id,
            // tag) pairs per connection.
            var entityTagsFromOrchestratorConnections =
                await ExecuteOnOrchestratorConnectionStringsAsync(async connection =>
                    await connection.RawSqlQueryToListAsync(query, x => (Id: (Guid)x[6], new TagInfo(
                        AccountKey: Guid.Parse((string)x[0]),
                        TenantKey: Guid.Parse((string)x[1]),
                        NormalizedName: Tag.Normalize((string)x[4]),
                        DisplayName: (string)x[3],
                        NormalizedValue: Tag.Normalize(x[5] == DBNull.Value ? string.Empty : (string)x[5]),
                        DisplayValue: x[2] == DBNull.Value ? null : (string)x[2],
                        Type: string.IsNullOrWhiteSpace(x[5] == DBNull.Value ? null : (string)x[5]) ? TagType.Label : TagType.Value))));

            foreach (var entityTags in entityTagsFromOrchestratorConnections)
            {
                // Inside one connection's results, rows that share an identical TagInfo are
                // grouped, so each tag appears once with all of its entities.
                foreach (var (tagInfo, value) in entityTags
                             .GroupBy(entityTag => entityTag.Item2)
                             .ToDictionary(g => g.Key, g => g.Select(x => new EntityInfo(x.Item1, entityType)).ToList()))
                {
                    // Exclusion is checked per tag, so a shared tag still loads for other tenants.
                    if (tagInfo.TenantKey.HasValue && excludedTenants.Contains(tagInfo.TenantKey.Value))
                    {
                        Logger.LogError(
                            "Orchestrator: Skipped {} Tag {} of tenant {}",
                            entityType,
                            tagInfo.NormalizedName,
                            tagInfo.TenantKey);
                        continue;
                    }

                    // If a second connection returns the same TagInfo, the first connection's
                    // entity list is kept and the second one is logged and dropped. ImportAsync
                    // merges matching keys that come from different queries, but this method does
                    // not merge them across connections.
                    if (!result.TryAdd(tagInfo, value))
                    {
                        Logger.LogError("Orchestrator: Duplicate entity key {}", tagInfo);
                    }
                }
            }

            // Counts distinct tags for this entity type, not tag-entity rows.
            Logger.LogInformation("Orchestrator: Loaded {} {} Tag(s)", result.Count, entityType);
            return result;
        }

        private async Task AddMissingTagsAsync(
            EntitiesDbContext tagsDbContext,
            Dictionary<TagInfo, List<EntityInfo>> allOrchTags,
            Dictionary<(Guid AccountKey, Guid? TenantKey, string NormalizedName, string NormalizedValue), Tag> existingTags)
        {
            // Tags are matched on account, tenant, normalized name and normalized value only. Two
            // TagInfo keys that differ only in display text produce a single new Tag row.
            var tagsToAdd = allOrchTags.Where(t =>
                    !existingTags.ContainsKey((
                        t.Key.AccountKey,
                        t.Key.TenantKey,
                        t.Key.NormalizedName,
                        t.Key.NormalizedValue
                    )))
                .DistinctBy(t => (t.Key.AccountKey, t.Key.TenantKey, t.Key.NormalizedName, t.Key.NormalizedValue))
                .Select(t => new Tag()
                {
                    Key = Guid.NewGuid(),
                    DisplayValue = t.Key.DisplayValue ?? string.Empty,
                    DisplayName = t.Key.DisplayName ?? string.Empty,
                    Type = t.Key.Type,
                    NormalizedName = t.Key.NormalizedName,
                    NormalizedValue = t.Key.NormalizedValue,
                    AccountKey = t.Key.AccountKey,
                    TenantKey = t.Key.TenantKey,
                    Timestamp = DateTime.UtcNow
                })
                .ToList();

            // Each new Tag takes the display text of the first TagInfo it was built from. Other
            // display variants of the same tag only share its row.
            await ExecuteInBatchesAsync(
                tagsToAdd,
                async batch => await tagsDbContext.BulkInsertAsync(batch, BulkConfig, ProgressLogger),
                "Tags insert",
                "ResourceCatalog:");

            Logger.LogInformation("ResourceCatalog: Found {} missing tags", tagsToAdd.Count);
        }

        /// <summary>
        /// Labels are identified by account, tenant, normalized name and type; the tag value plays
        /// no part. Three value tags with the same name therefore produce one label.
        /// </summary>
        private async Task AddMissingTagLabelsAsync(
            EntitiesDbContext tagsDbContext,
            Dictionary<TagInfo, List<EntityInfo>> allOrchTags,
            Dictionary<(Guid AccountKey, Guid? TenantKey, string NormalizedName, TagType Type), TagLabel> existingTagLabels)
        {
            // DistinctBy keeps the first occurrence, so when keys differ only in DisplayName, the
            // new label takes whichever display name the dictionary enumerates first.
            var tagLabelsToAdd = allOrchTags
                .DistinctBy(
                    t => (
                        t.Key.AccountKey,
                        t.Key.TenantKey,
                        t.Key.NormalizedName,
                        t.Key.Type
                    ))
                .Select(t => new TagLabel
                {
                    Key = Guid.NewGuid(),
                    DisplayName = t.Key.DisplayName ?? string.Empty,
                    NormalizedName = t.Key.NormalizedName,
                    Type = t.Key.Type,
                    AccountKey = t.Key.AccountKey,
                    TenantKey = t.Key.TenantKey,
                    Timestamp = DateTime.UtcNow,
                })
                .Where(t => !existingTagLabels.ContainsKey((
                    t.AccountKey,
                    t.TenantKey,
                    t.NormalizedName,
                    t.Type
                )))
                .ToList();

            // Labels that were already stored are filtered out above, so a repeated run inserts
            // nothing here.
            await ExecuteInBatchesAsync(
                tagLabelsToAdd,
                async batch => await tagsDbContext.BulkInsertAsync(batch, BulkConfig, ProgressLogger),
                "Tag labels insert",
                "ResourceCatalog:");

            Logger.LogInformation("ResourceCatalog: Found {} missing tag labels", tagLabelsToAdd.Count);
        }
    }
}
