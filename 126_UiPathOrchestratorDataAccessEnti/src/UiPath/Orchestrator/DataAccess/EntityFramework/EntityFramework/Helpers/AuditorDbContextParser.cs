/*
 * Turns Entity Framework change-tracker entries into AuditorEntry records for audit logging.
 * GetAuditorDbEntityEntries first sorts a context's tracked entries by state. The three
 * GetAuditor*Entries methods then drop types that IAuditorConfiguration ignores and convert the
 * rest with ToAuditorEntry, using the action that matches the state. ToAuditorEntry copies
 * non-null property values and applies type formatters. When a component configurator is given, it
 * also marks the primary entity, fills the display name and adds parsed related entities.
 * GetAuditorModifiedEntries also appends soft-deleted modified entries to the Deleted bucket, so
 * it changes the collection it receives.
 */
using Abp.Extensions;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Extensions;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Helpers
{
    public static class AuditorDbContextParser
    {
        /// <summary>
        /// Each of the four queries re-enumerates ChangeTracker.Entries() and keeps one state, so
        /// an entry lands in at most one list. Entries in any other state, such as Detached, are
        /// not collected.
        /// </summary>
        public static DbEntityEntryCollection GetAuditorDbEntityEntries(DbContext context)
        {
            var dbEntityEntryCollection = new DbEntityEntryCollection();

            //gets all unchanged objects
            dbEntityEntryCollection.Unchanged.AddRange(context.ChangeTracker.Entries().Where(e => e.State == EntityState.Unchanged));

            //gets all modified objects
            dbEntityEntryCollection.Modified.AddRange(context.ChangeTracker.Entries().Where(e => e.State == EntityState.Modified));

            //gets all added objects
            dbEntityEntryCollection.Added.AddRange(context.ChangeTracker.Entries().Where(e => e.State == EntityState.Added));

            //gets all deleted objects
            dbEntityEntryCollection.Deleted.AddRange(context.ChangeTracker.Entries().Where(e => e.State == EntityState.Deleted));

            return dbEntityEntryCollection;
        }

        /// <summary>
        /// Audits Modified entries as Update and then every entry in Deleted as Delete, returning
        /// both in one list in that order. A modified entry whose IsDeleted property currently
        /// holds true is a soft delete: it is appended to entryCollection.Deleted and skipped here,
        /// so the second loop audits it as Delete from its OriginalValues.
        /// </summary>
        public static List<AuditorEntry> GetAuditorModifiedEntries(DbEntityEntryCollection entryCollection, IAuditorComponentConfigurator componentConfig, IAuditorConfiguration config, AuditorInfo info)
        {
            var auditorEntries = new List<AuditorEntry>();

            foreach (var entry in entryCollection.Modified)
            {
                var type = entry.GetObjectType();

                if (config.ShouldIgnoreType(type, info))
                {
                    // no configuration for table or the table isn't in included list
                    continue;
                }

                // The name match is exact and case-sensitive; types without an IsDeleted property
                // go straight to Update.
                var deletedPropertyName = entry.CurrentValues.PropertyNames.FirstOrDefault(p => p == "IsDeleted");
                if (deletedPropertyName != null)
                {
                    var valueObject = entry.CurrentValues[deletedPropertyName];
                    // A null or non-bool value counts as not deleted; for example IsDeleted =
                    // false still yields an Update entry.
                    var isDeleted = (valueObject is bool b) && b;
                    if (isDeleted)
                    {
                        // Adding to Deleted while iterating Modified is allowed because it is a
                        // different list; afterwards the caller's collection holds this entry in
                        // both lists.
                        entryCollection.Deleted.Add(entry);
                        continue;
                    }
                }

                var typeConfigurator = config.GetConfigurationForType(type);
                auditorEntries.Add(entry.ToAuditorEntry(AuditAction.Update, componentConfig, typeConfigurator, info.UseEntityTenantId));
            }

            // Covers entries the first loop just moved here as well as the ones Entity Framework
            // tracked as Deleted.
            foreach (var entry in entryCollection.Deleted)
            {
                var type = entry.GetObjectType();

                if (config.ShouldIgnoreType(type, info))
                {
                    // no configuration for table or the table isn't in included list
                    continue;
                }

                var typeConfigurator = config.GetConfigurationForType(type);
                auditorEntries.Add(entry.ToAuditorEntry(AuditAction.Delete, componentConfig, typeConfigurator, info.UseEntityTenantId));
            }

            return auditorEntries;
        }

        /// <summary>
        /// Uses the same type filtering as the other buckets; each surviving Added entry becomes
        /// one Create entry built from CurrentValues.
        /// </summary>
        public static List<AuditorEntry> GetAuditorAddedEntries(DbEntityEntryCollection entryCollection, IAuditorComponentConfigurator componentConfig, IAuditorConfiguration config, AuditorInfo info)
        {
            var auditorEntries = new List<AuditorEntry>();
            foreach (var entry in entryCollection.Added)
            {
                var type = entry.GetObjectType();

                if (config.ShouldIgnoreType(type, info))
                {
                    // no configuration for table or the table isn't in included list
                    continue;
                }

                var typeConfigurator = config.GetConfigurationForType(type);
                auditorEntries.Add(entry.ToAuditorEntry(AuditAction.Create, componentConfig, typeConfigurator, info.UseEntityTenantId));
            }

            return auditorEntries;
        }

        /// <summary>
        /// Unchanged entries carry no change of their own. After the type filter, one is kept only
        /// when ToAuditorEntry marked it as the component's primary entity or gave it a non-blank
        /// display name; all others are dropped.
        /// </summary>
        public static List<AuditorEntry> GetAuditorUnchangedEntries(DbEntityEntryCollection entryCollection, IAuditorComponentConfigurator componentConfig, IAuditorConfiguration config, AuditorInfo info)
        {
            var auditorEntries = new List<AuditorEntry>();
            foreach (var entry in entryCollection.Unchanged)
            {
                var type = entry.GetObjectType();

                if (config.ShouldIgnoreType(type, info))
                {
                    // no configuration for table or the table isn't in included list
                    continue;
                }

                var typeConfigurator = config.GetConfigurationForType(type);
                var auditorEntry = entry.ToAuditorEntry(AuditAction.None, componentConfig, typeConfigurator, info.UseEntityTenantId);

                if (auditorEntry.IsPrimary || !string.IsNullOrWhiteSpace(auditorEntry.DisplayName))
                {
                    auditorEntries.Add(auditorEntry);
                }
            }

            return auditorEntries;
        }

        /// <summary>
        /// Create, Update and None (an unchanged entry) read CurrentValues and Delete reads
        /// OriginalValues. Any other action throws before any values are collected.
        /// </summary>
        public static AuditorEntry ToAuditorEntry(this DbEntityEntry entityEntry, AuditAction action, IAuditorComponentConfigurator componentConfigurator = null, IAuditorTypeConfigurator typeConfigurator = null, bool useEntityTenantId = false)
        {
            // The configured entity type takes precedence over the runtime type, so the
            // PrimaryEntityType and DisplayNameEntityType comparisons below are made against the
            // configured type.
            var entityType = typeConfigurator?.EntityType ?? entityEntry.GetObjectType();
            var entityTypeName = entityType.Name;

            var entityId = entityEntry.GetEntityId();

            // The tenant id is read from the entity only when useEntityTenantId is set; otherwise
            // null is passed.
            var entry = AuditorEntry.Create(entityTypeName, entityId, useEntityTenantId ? entityEntry.GetTenantId() : null);
            entry.Action = action;

            DbPropertyValues values = null;
            switch (action)
            {
                case AuditAction.Create:
                case AuditAction.Update:
                case AuditAction.None:
                    values = entityEntry.CurrentValues;
                    break;
                case AuditAction.Delete:
                    values = entityEntry.OriginalValues;
                    break;
                default:
                    throw new LocalizedException(ErrorCode.InvalidArgument, LocalizableMessage.Create("InvalidArgument", "action"));
            }

            // Ignored properties and null-valued properties are both left out of Values, so a
            // property that is null does not appear in the entry at all.
            foreach (var propertyName in values.PropertyNames)
            {
                if (typeConfigurator != null && typeConfigurator.ShouldIgnoreProperty(propertyName))
                {
                    // property configured to be ignored
                    continue;
                }

                var val = values[propertyName];
                if (val == null)
                {
                    continue;
                }

                entry.Values.Add(propertyName, val);
            }

            // Formatters run after collection, so they see the filtered Values and also get the
            // entity itself.
            typeConfigurator?.ApplyFormatters(entityEntry.Entity, entry.Values);

            if (componentConfigurator != null)
            {
                if (componentConfigurator.PrimaryEntityType == entityType)
                {
                    // Only fills a missing id, and the runtime type of the value picks the case.
                    // For example, an int 42 becomes 42L, while any other type, or null, leaves
                    // EntityId null.
                    if (!entry.EntityId.HasValue)
                    {
                        var val = componentConfigurator.PrimaryEntityIdPropertyInfo.GetValue(entityEntry.Entity);
                        entry.EntityId = val switch
                        {
                            long longVal => longVal,
                            int intVal => intVal,
                            _ => (long?)null
                        };
                    }

                    entry.IsPrimary = true;
                }

                if (componentConfigurator.DisplayNameEntityType == entityType)
                {
                    // Follows DisplayNamePropertiesInfo on the entity and converts the result to
                    // text; a null result leaves DisplayName null.
                    entry.DisplayName = entityEntry.Entity.GetNestedPropertiesValue(componentConfigurator.DisplayNamePropertiesInfo)?.ToString();
                }

                // Related values are written by key assignment, so a relationship whose property
                // name equals a scalar property replaces that scalar value in Values.
                var relationShipsDict = componentConfigurator.GetIncludedRelationships(entityType);
                if (relationShipsDict != null)
                {
                    var dict = GetIncludedRelationships(entityEntry.Entity, relationShipsDict);
                    foreach (var propertyName in dict.Keys)
                    {
                        entry.Values[propertyName] = dict[propertyName];
                    }
                }
            }

            return entry;
        }

        /// <summary>
        /// Reads each configured navigation property by reflection and parses it with that
        /// relationship's own configurator, keyed by property name. Null navigation values are
        /// skipped and never appear. Values that implement IEnumerable go through ParseList, and
        /// everything else goes through ParseObject.
        /// </summary>
        private static Dictionary<string, object> GetIncludedRelationships(object entity, Dictionary<PropertyInfo, IAuditorTypeConfigurator> relationshipsDict)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (var prop in relationshipsDict.Keys)
            {
                var val = prop.GetValue(entity);
                if (val == null)
                {
                    continue;
                }

                var typeConfigurator = relationshipsDict[prop];

                if (val is IEnumerable list)
                {
                    dict.Add(prop.Name, typeConfigurator.ParseList(list as IEnumerable));
                }
                else
                {
                    dict.Add(prop.Name, typeConfigurator.ParseObject(val));
                }
            }

            return dict;
        }
    }
}
