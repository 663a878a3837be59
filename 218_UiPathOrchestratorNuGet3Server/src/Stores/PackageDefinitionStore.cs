/*
 * Stores and queries the package definitions of one feed, scoping every operation to that feed's
 * id. The add, update and delete paths run in a unit of work. They take a transaction lock keyed
 * by feed and package id, persist the change, and then ask the repository to recompute the
 * latest-version flags. Most reads go through ExecuteQuery, which sets the feed's tenant on the
 * current unit of work and drops other feeds and soft-deleted rows before the caller's query is
 * applied. Search and latest lookups use either those stored latest flags or ordering by
 * ComparableVersion.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Database;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server.Stores
{
	public class PackageDefinitionStore : IPackageDefinitionStore, ITransientDependency
	{
		/// <summary>
		/// Shared empty lookup that SearchAsync returns when nothing matches, so no lookup is built
		/// for an empty result.
		/// </summary>
		private static readonly ILookup<string, UiPackageDefinition> EmptyLookup = Array.Empty<UiPackageDefinition>().ToLookup(x => x.Identifier);

		private readonly InternalFeedInfo _feed;

		private readonly IUnitOfWorkManager _uowManager;
		private readonly IPackageDefinitionRepository _repo;
		private readonly IDatabaseCommands _dbCommands;
		private readonly ILogger _logger;

		public PackageDefinitionStore(InternalFeedInfo feed, IPackageDefinitionRepository repo, IDatabaseCommands dbCommands, IUnitOfWorkManager uowManager, ILogger logger)
		{
			_repo = repo;
			_uowManager = uowManager;
			_logger = logger;
			_feed = feed;
			_dbCommands = dbCommands;
		}

		[UnitOfWork]
		public async Task<bool> TryAddAsync(UiPackageDefinition package, CancellationToken token = default)
		{
			// Stamps the package with this feed, and with the feed's tenant id or null when the
			// feed has no tenant. Returns false only for UniquenessViolationException; any other
			// exception propagates.
			try
			{
				package.FeedId = _feed.Id;
				package.TenantId = _feed.Tenant?.Id;

				// The lock serializes writes to the same package id within this feed, so
				// concurrent versions don't interleave their latest-flag recomputation.
				await LockPackageAsync(package.Identifier);

				await _repo.InsertAsync(package);
				// The insert is saved before the latest flags are recomputed, so the recomputation
				// runs after the new row is written.
				await _uowManager.Current.SaveChangesAsync();

				await _repo.UpdateLatestAsync(package, token);

				return true;
			}
			catch (UniquenessViolationException ex)
			{
				_logger.WarnFormat(ex, "Package definition insertion failed because of a unique constraint violation: a package with the same identity probably exists");
				return false;
			}
		}

		[UnitOfWork]
		public async Task<bool> TryUpdateAsync(string id, string version, Action<UiPackageDefinition> modify, CancellationToken token = default)
		{
			// Compares id and version directly, so the caller must pass already-normalized values.
			var package = await _repo
				.GetAll()
				.Where(x => x.FeedId == _feed.Id && x.NormalizedId == id && x.NormalizedVersion == version)
				.FirstOrDefaultAsync(token);
			if (package == null)
			{
				return false;
			}

			// The callback runs before the timestamps are set, so any change it makes to
			// LastUpdated or LastModificationTime is overwritten.
			modify(package);
			package.LastUpdated = DateTime.UtcNow;
			package.LastModificationTime = DateTime.UtcNow;

			// The lock is taken after the read but before the write and the latest-flag
			// recomputation.
			await LockPackageAsync(package.NormalizedId);

			await _repo.UpdateAsync(package);
			await _uowManager.Current.SaveChangesAsync();

			await _repo.UpdateLatestAsync(package, token);

			return true;
		}

		[UnitOfWork]
		public async Task<UiPackageDefinition> TryDeleteAsync(string id, string version, CancellationToken token = default)
		{
			// Locks before soft-deleting, matching the add and update order.
			await LockPackageAsync(id);

			var package = await _repo.SoftDeleteAsync(_feed.Id, id, version, token);

			// Returns null when no row matched. Latest flags are recomputed only when the removed
			// version carried one, since removing any other version leaves them unchanged.
			if (package != null && package.HasAnyLatestFlag())
			{
				await _repo.UpdateLatestAsync(package, token);
			}

			return package;
		}

		public async Task<bool> ExistsAsync(string id, string version, bool includeUnlisted, CancellationToken token = default)
		{
			return await ExecuteQuery(query =>
			{
				query = query.Where(x => x.NormalizedId == id);

				// A null version checks whether any version of the id exists.
				if (version != null)
				{
					query = query.Where(x => x.NormalizedVersion == version);
				}

				if (!includeUnlisted)
				{
					query = query.Where(x => x.Listed);
				}

				return query.AnyAsync(token);
			});
		}

		public async Task<UiPackageDefinition> FindAsync(string id, string version, CancellationToken token = default)
		{
			return await ExecuteQuery(q => q
				.Where(x => x.NormalizedId == id && x.NormalizedVersion == version)
				.FirstOrDefaultAsync(token));
		}

		public async Task<(IReadOnlyList<UiPackageDefinition> Data, int TotalCount)> FindAsync(string id, PackageVersionsFilter filter, CancellationToken token = default)
		{
			return await ExecuteQuery(async query =>
			{
				query = query.Where(x => x.NormalizedId == id);

				if (!filter.IncludePrerelease)
				{
					query = query.Where(x => !x.IsPrerelease);
				}

				if (!filter.IncludeUnlisted)
				{
					query = query.Where(x => x.Listed);
				}

				// TotalCount counts every match before paging. For example, 25 matches with Skip
				// 20 and Take 10 give 5 items and TotalCount 25. When the count is zero, the page
				// query is never run.
				var totalCount = await query.CountAsync(token);
				if (totalCount == 0)
				{
					return (Data: (IReadOnlyList<UiPackageDefinition>)Array.Empty<UiPackageDefinition>(), TotalCount: totalCount);
				}

				query = query.OrderByDescending(x => x.ComparableVersion);

				if (filter.Skip.HasValue)
				{
					query = query.Skip(filter.Skip.Value);
				}

				if (filter.Take.HasValue)
				{
					query = query.Take(filter.Take.Value);
				}

				var data = await query.ToListAsync(token);

				return (Data: (IReadOnlyList<UiPackageDefinition>)data, TotalCount: totalCount);
			});
		}

		/// <summary>
		/// Returns every version string, unlisted and prerelease included, newest first by
		/// ComparableVersion.
		/// </summary>
		public async Task<IReadOnlyList<string>> GetVersionsAsync(string id, CancellationToken token = default)
		{
			return await ExecuteQuery(q => q
				.Where(x => x.NormalizedId == id)
				.OrderByDescending(x => x.ComparableVersion)
				.Select(x => x.Version)
				.ToListAsync(token));
		}

		/// <summary>
		/// Yields null when no version passes the filters.
		/// </summary>
		public async Task<string> GetLatestVersionAsync(string id, bool includePrerelease, bool includeUnlisted, CancellationToken token = default)
		{
			return await ExecuteQuery(async query =>
			{
				query = query.Where(x => x.NormalizedId == id);

				if (!includePrerelease)
				{
					query = query.Where(x => !x.IsPrerelease);
				}

				if (!includeUnlisted)
				{
					query = query.Where(x => x.Listed);
				}

				return await query
					.OrderByDescending(x => x.ComparableVersion)
					.Select(x => x.Version)
					.FirstOrDefaultAsync(token);
			});
		}

		/// <summary>
		/// Ids absent from the feed, or with no version passing the filters, are simply missing
		/// from the result.
		/// </summary>
		public async Task<IReadOnlyList<(string NormalizedId, string Version)>> GetLatestVersionsAsync(IReadOnlyCollection<string> ids, bool includePrerelease, bool includeUnlisted, CancellationToken token = default)
		{
			return await ExecuteQuery(async query =>
			{
				query = query.Where(x => ids.Contains(x.NormalizedId));

				if (!includePrerelease)
				{
					query = query.Where(x => !x.IsPrerelease);
				}

				if (!includeUnlisted)
				{
					query = query.Where(x => x.Listed);
				}

				// Select absolute latest versions of all packages
				var latest = query
					.GroupBy(p => p.NormalizedId)
					.Select(g => new
					{
						NormalizedId = g.Key,
						ComparableVersion = g.Max(x => x.ComparableVersion),
					});

				// Join the packages with their latest versions, then select only the package IDs and version strings.
				var results = await query
					.Join(latest, p => new { p.NormalizedId, p.ComparableVersion }, latest => latest, (x, y) => new { x.NormalizedId, x.Version })
					.Take(ids.Count)
					.ToArrayAsync(token);

				// The grouping finds each id's highest ComparableVersion. Joining back on
				// (NormalizedId, ComparableVersion) recovers its Version string, and Take caps the
				// output at one row per requested id.
				return results.Select(x => (NormalizedId: x.NormalizedId, Version: x.Version)).ToList();
			});
		}

		public async Task<PackageSearchResult> SearchAsync(SearchOptions options, bool includeAllVersions, CancellationToken token = default)
		{
			return await ExecuteQuery(async query =>
			{
				query = query.Where(x => x.Listed);

				if (!includeAllVersions)
				{
					// Picks one stored latest flag per option pair. For example, prerelease
					// allowed without SemVer2 selects SemVer1IsAbsoluteLatest.
					query = (options.IncludePrerelease, options.IncludeSemVer2) switch
					{
						(true, true) => query.Where(x => x.SemVer2IsAbsoluteLatest),
						(true, false) => query.Where(x => x.SemVer1IsAbsoluteLatest),
						(false, true) => query.Where(x => x.SemVer2IsLatest),
						(false, false) => query.Where(x => x.SemVer1IsLatest),
					};
				}
				else if (!options.IncludePrerelease)
				{
					query = query.Where(x => !x.IsPrerelease);
				}

				// Applies in both branches, so it also narrows the latest-flag filter.
				if (!options.IncludeSemVer2)
				{
					query = query.Where(x => !x.IsSemVer2);
				}

				if (!string.IsNullOrEmpty(options.QueryText))
				{
					// The text is lowercased and matched as a substring of NormalizedId.
					var queryText = options.QueryText.ToLowerInvariant();
					query = query.Where(x => x.NormalizedId.Contains(queryText));
				}

				var packageIdQuery = query
					.Select(x => x.NormalizedId)
					.Distinct();

				// Counts distinct package ids rather than rows, so totalHits and paging are both
				// per package.
				var totalCount = await packageIdQuery.CountAsync(token);
				if (totalCount == 0)
				{
					return new PackageSearchResult(EmptyLookup, totalHits: 0);
				}

				List<UiPackageDefinition> data;
				if (includeAllVersions)
				{
					// With all versions, the page is taken over the sorted distinct ids first,
					// then every version of those ids is fetched, so one package's versions are
					// never split across pages.
					packageIdQuery = packageIdQuery
						.OrderBy(x => x)
						.Skip(options.Skip)
						.Take(options.Take);

					data = await query
						.Where(x => packageIdQuery.Contains(x.NormalizedId))
						.OrderBy(x => x.Id)
						.ThenByDescending(x => x.ComparableVersion)
						.ToListAsync(token);
				}
				else
				{
					// Without all versions, the latest flag leaves one row per package, so paging
					// rows is paging packages.
					data = await query
						.OrderBy(x => x.NormalizedId)
						.Skip(options.Skip)
						.Take(options.Take)
						.ToListAsync(token);
				}

				// Groups the rows by Identifier for the result.
				return new PackageSearchResult(data.ToLookup(x => x.Identifier), totalCount);
			});
		}

		/// <summary>
		/// Unlike ExecuteQuery, these raw queries neither exclude soft-deleted rows nor set the
		/// tenant. This overload returns the SemVer2 latest rows, absolute when prerelease is
		/// allowed.
		/// </summary>
		public IQueryable<UiPackageDefinition> GetRawQuery(bool includePrerelease)
		{
			var query = _repo
				.GetAll()
				.Where(x => x.FeedId == _feed.Id);

			return includePrerelease
				? query.Where(x => x.SemVer2IsAbsoluteLatest)
				: query.Where(x => x.SemVer2IsLatest);
		}

		public IQueryable<UiPackageDefinition> GetRawQuery(string packageId)
		{
			// Unlike the other lookups, this one normalizes the id itself.
			packageId = Normalizer.NormalizePackageId(packageId);

			return _repo
				.GetAll()
				.Where(x => x.FeedId == _feed.Id && x.NormalizedId == packageId);
		}

		/// <summary>
		/// Counts rows, so every non-deleted version in the feed is counted, not distinct packages.
		/// </summary>
		public Task<int> CountAsync(CancellationToken token = default)
		{
			return ExecuteQuery(query => query
				.Where(p => p.FeedId == _feed.Id)
				.CountAsync(token));
		}

		/// <summary>
		/// Virtual so that subclasses can change how queries are scoped and executed.
		/// </summary>
		protected virtual Task<T> ExecuteQuery<T>(Func<IQueryable<UiPackageDefinition>, Task<T>> applyQuery)
		{
			return _repo.Query(async query =>
			{
				// The tenant override stays in effect until the awaited query completes, because
				// the using block encloses the await.
				using (_uowManager.Current.SetTenantId(_feed.Tenant?.Id, true))
				{
					return await applyQuery(query
						.Where(x => x.FeedId == _feed.Id && x.IsDeleted == false));
				}
			});
		}

		private Task LockPackageAsync(string packageId)
		{
			// The key is the feed id as 32 hex digits without hyphens, two underscores, then the
			// lowercased package id, so ids differing only in case share one lock.
			return _dbCommands.LockTransactionAsync($"{_feed.Id.ToString("n", CultureInfo.InvariantCulture)}__{packageId.ToLowerInvariant()}");
		}
	}
}
