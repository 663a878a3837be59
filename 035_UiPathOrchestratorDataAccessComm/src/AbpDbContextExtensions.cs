/*
 * Extension methods that limit Entity Framework queries and inserts to the organization units of
 * the current caller. CreateOrganizationUnitFilters registers two dynamic filters on the model.
 * InitializeOrganizationUnitFilters then either turns both filters off when no user is logged in
 * or passes them the caller's organization unit ids, taken from the current unit of work if there
 * is one and otherwise from the session. ApplyOrganizationUnit fills in a missing unit id on newly
 * added entities from those same ids, so it has to run before the changes are saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data.Entity;
using System.Linq;
using Abp.EntityFramework;
using Abp.Extensions;
using Abp.Organizations;
using EntityFramework.DynamicFilters;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.DataAccess.Common
{
    public static class AbpDbContextExtensions
    {
        public static void InitializeOrganizationUnitFilters(this AbpDbContext dbContext)
        {
            // With no logged-in user both filters are disabled, so queries return rows of every
            // organization unit and no filter parameters are set.
            if (dbContext.AbpSession?.UserId is null)
            {
                dbContext.DisableFilter("MustHaveOrganizationUnit");
                dbContext.DisableFilter("MayHaveOrganizationUnit");

                return;
            }

            // The same id list feeds both filters. isOrganizationListEmpty lets the MayHave filter
            // admit rows without a unit only when the caller has no units at all.
            var organizationUnitIds = GetCurrentOrganizationUnitIds(dbContext);
            dbContext.SetFilterGlobalParameterValue("MustHaveOrganizationUnit", "organizationUnitIds", organizationUnitIds);
            dbContext.SetFilterGlobalParameterValue("MayHaveOrganizationUnit", "organizationUnitIds", organizationUnitIds);
            dbContext.SetFilterGlobalParameterValue("MayHaveOrganizationUnit", "isOrganizationListEmpty", organizationUnitIds.Count == 0);
        }

        public static void ApplyOrganizationUnit(this AbpDbContext dbContext)
        {
            // Only entries in the Added state are stamped, so rows that were loaded or attached
            // keep their stored unit.
            foreach (var entry in dbContext.ChangeTracker.Entries().Where(e => e.State == EntityState.Added).ToList())
            {
                CheckAndSetMustHaveOrganizationUnitIdProperty(dbContext, entry.Entity);
                CheckAndSetMayHaveOrganizationUnitIdProperty(dbContext, entry.Entity);
            }
        }

        public static void AttachIfNot<TEntity>(
            this DbContext dbContext,
            TEntity entity,
            EntityState state = EntityState.Unchanged) where TEntity : class
        {
            // Due to `model` (AsNoTracking) cache when querying some data it's possible to have 2 different instances representing
            // the same row (`AttachIfNot` called on a previously detached entity)
            if (!dbContext.Set<TEntity>().Local.Any(e => e == entity))
            {
                dbContext.Set<TEntity>().Attach(entity);
                dbContext.Entry(entity).State = state;
            }
        }

        public static void AttachRange<TEntity>(
            this DbContext dbContext,
            IEnumerable<TEntity> entities,
            EntityState state = EntityState.Unchanged) where TEntity : class
        {
            // AddRange marks every entity as Added, and the loop then moves each one to the
            // requested state (Unchanged by default). The previous change-detection setting is
            // restored in the finally block, even when the call fails.
            var autoDetectChangesEnabled = dbContext.Configuration.AutoDetectChangesEnabled;

            try
            {
                // https://entityframework.net/improve-ef-add-performance
                dbContext.Configuration.AutoDetectChangesEnabled = false;

                dbContext.Set<TEntity>().AddRange(entities);

                // The entities sequence is enumerated twice, so a lazily computed sequence has to
                // yield the same instances both times.
                foreach (var entity in entities)
                {
                    dbContext.Entry(entity).State = state;
                }
            }
            finally
            {
                dbContext.Configuration.AutoDetectChangesEnabled = autoDetectChangesEnabled;
            }
        }

        public static void CreateOrganizationUnitFilters(this DbModelBuilder modelBuilder)
        {
            // With ids {5}, a MustHave row with unit 5 or with no unit passes and a row with unit
            // 7 is hidden. Before any parameter is set, the defaults are an empty list and false.
            modelBuilder.Filter(
                "MustHaveOrganizationUnit",
                (IMustHaveOrganizationUnit entity, IReadOnlyCollection<long> organizationUnitIds) => organizationUnitIds.Contains(entity.OrganizationUnitId) || entity.OrganizationUnitId == null,
                () => ImmutableList<long>.Empty);

            // With ids {5}, a MayHave row with unit 5 passes, while rows with unit 7 or with no
            // unit are hidden. With an empty list, only rows with no unit pass.
            modelBuilder.Filter(
                "MayHaveOrganizationUnit",
                (IMayHaveOrganizationUnit entity, IReadOnlyCollection<long> organizationUnitIds, bool isOrganizationListEmpty) => entity.OrganizationUnitId == null && isOrganizationListEmpty || entity.OrganizationUnitId != null && organizationUnitIds.Contains(entity.OrganizationUnitId.Value),
                () => ImmutableList<long>.Empty,
                () => false);
        }

        /// <summary>
        /// An entity that already has a non-default unit id is left unchanged. Otherwise it
        /// receives the caller's single unit. The method throws OrganizationUnitRequired when the
        /// caller has no unit, and the lookup itself throws when the caller has several.
        /// </summary>
        private static void CheckAndSetMustHaveOrganizationUnitIdProperty(AbpDbContext dbContext, object entityAsObj)
        {
            if (!(entityAsObj is IMustHaveOrganizationUnit entity))
            {
                return;
            }

            if (entity.OrganizationUnitId != default)
            {
                return;
            }

            var currentOrganizationUnitId = GetCurrentOrganizationUnitIdOrNull(dbContext);

            if (currentOrganizationUnitId is null)
            {
                throw new LocalizedException(ErrorCode.OrganizationUnitRequired, new LocalizableMessage("OrganizationUnitRequired"));
            }

            entity.OrganizationUnitId = currentOrganizationUnitId.Value;
        }

        private static void CheckAndSetMayHaveOrganizationUnitIdProperty(AbpDbContext dbContext, object entityAsObj)
        {
            if (!(entityAsObj is IMayHaveOrganizationUnit entity))
            {
                return;
            }

            if (entity.OrganizationUnitId != null)
            {
                return;
            }

            // When this filter is disabled (no logged-in user), the entity keeps a null unit.
            if (!dbContext.IsFilterEnabled("MayHaveOrganizationUnit"))
            {
                return;
            }

            // This can still be null when the caller has no units, which is allowed for MayHave
            // entities.
            entity.OrganizationUnitId = GetCurrentOrganizationUnitIdOrNull(dbContext);
        }

        /// <summary>
        /// Examples: null or {} returns null, {4} returns 4, and {4, 9} throws
        /// SingleOrganizationUnitOnSessionPermitted.
        /// </summary>
        private static long? GetCurrentOrganizationUnitIdOrNull(AbpDbContext dbContext)
        {
            var organizationUnitIds = GetCurrentOrganizationUnitIds(dbContext);

            if (organizationUnitIds is null || organizationUnitIds.Count == 0)
            {
                return null;
            }

            if (organizationUnitIds.Count == 1)
            {
                return organizationUnitIds.Single();
            }

            // This could only happen if:
            // - User is already logged in and session is established
            // - User is member of 2+ organization units
            // - and user switches between multi organization units (this is not yet enabled via API)

            throw new BadRequestException(ErrorCode.SingleOrganizationUnitOnSessionPermitted, new LocalizableMessage("SingleOrganizationUnitOnSessionPermitted"));
        }

        private static IReadOnlyCollection<long> GetCurrentOrganizationUnitIds(AbpDbContext dbContext)
        {
            // The unit of work's ids take precedence. The session is consulted only when there is
            // no current unit of work.
            if (dbContext.CurrentUnitOfWorkProvider?.Current is null)
                return dbContext.AbpSession.GetOrganizationUnitIds();

            return dbContext.CurrentUnitOfWorkProvider.Current.GetOrganizationUnitIds();
        }
    }
}
