/*
 * Serves the NuGet v3 JSON protocol for one feed. Each read method first checks a permission, then
 * loads package definitions from the definition store and shapes them into registration,
 * version-list or search results whose URLs come from the service index. Package content and
 * manifest reads go through the InternalNuGetClient that the constructor builds from the same
 * stores. Push, delete and relist check permission, or accept the feed's own API key, and then run
 * the client's publisher inside a new unit of work that is completed only after the publisher call
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Protocol.JsonApi;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Storage;
using UiPath.Orchestrator.NuGet3.Server.Stores;
using NuGet.Versioning;
using System.Transactions;
using Abp.Domain.Uow;

namespace UiPath.Orchestrator.NuGet3.Server
{
	public sealed class ServerJsonProtocol : IJsonProtocolClient
	{
		private readonly IPackageDefinitionStore _definitionStore;
		private readonly IFeedAuthorizationService _feedAuthz;
		private readonly IUnitOfWorkManager _uowManager;
		
		public InternalNuGetClient Client { get; }


		public InternalFeedInfo Feed { get; }


		public FeedServiceIndex ServiceIndex { get; }


		public ServerJsonProtocol(
			InternalFeedInfo feed,
			FeedServiceIndex serviceIndex,
			IUnitOfWorkManager uowManager,
			IPackageDefinitionStore definitionStore,
			IPackageContentStore contentStore,
			IFeedAuthorizationService feedAuthz,
			Castle.Core.Logging.ILogger logger
			)
		{
			Feed = feed ?? throw new ArgumentNullException(nameof(feed));
			ServiceIndex = serviceIndex ?? throw new ArgumentNullException(nameof(serviceIndex));

			// The client is built from the same feed and stores this class reads, so content reads
			// and definition reads see the same feed.
			Client = new InternalNuGetClient(feed, definitionStore, contentStore, logger);

			_definitionStore = definitionStore ?? throw new ArgumentNullException(nameof(definitionStore));
			_feedAuthz = feedAuthz ?? throw new ArgumentNullException(nameof(feedAuthz));
			_uowManager = uowManager;
		}

		public Task<bool> ExistsAsync(string packageId, NuGetVersion version = null, CancellationToken token = default)
        => Client.ExistsAsync(packageId, version, true, token);

		public async Task<Stream> GetContentStreamAsync(string packageId, NuGetVersion version, bool buffered, CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Download, packageId);
			return await Client.GetContentStreamAsync(packageId, version, buffered, token);
		}

		public async Task<Stream> GetManifestStreamAsync(string packageId, NuGetVersion version, CancellationToken token = default)
		{
			// GetContentStreamAsync below also checks Download, so reading a manifest needs both
			// Metadata and Download permission.
			await AuthorizeAsync(FeedPermission.Metadata, packageId);
			// The package stream and archive reader are disposed when this block exits, so the
			// nuspec is copied into a separate memory stream that outlives them.
			using (var packageContent = await GetContentStreamAsync(packageId, version, true, token))
			using (var archive = new NuGet.Packaging.PackageArchiveReader(packageContent))
			{
				token.ThrowIfCancellationRequested();
				var memStream = new MemoryStream();
				await archive.GetNuspec().CopyToAsync(memStream, 2048, token);
				// Rewound so the caller reads the copied nuspec from its first byte.
				memStream.Position = 0;
				return memStream;
			}
		}


		/// <summary>
		/// Returns an index with one page that holds every version, using all versions from the
		/// store, and throws PackageNotFound when the id has none.
		/// </summary>
		public async Task<RegistrationIndexResource> GetRegistrationIndexAsync(string packageId, CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Metadata, packageId);

			var searchResult = await _definitionStore.FindAsync(packageId, PackageVersionsFilter.All, token);

			var packages = searchResult.Item1;

			if (packages.Count == 0)
				throw Errors.PackageNotFound(Feed, packageId);

			// Reversing the store's list makes items[0] the lower bound and the last item the
			// upper bound; for example, store order 3.0, 2.0, 1.0 gives Lower 1.0 and Upper 3.0.
			var items = packages.Reverse().Select(ToRegistrationPageItem).ToList();

			var page = new RegistrationPage()
			{
				Count = packages.Count,
				Lower = items[0].CatalogEntry.Version,
				Upper = items.Last().CatalogEntry.Version,
				Items = items
			};
			// The page URL carries the same bounds, so following it leads to
			// GetRegistrationPageAsync with this exact range.
			page.PageUrl = ServiceIndex.RegistrationPage(packageId, page.Lower, page.Upper).ToString();

			return new RegistrationIndexResource()
			{
				Count = packages.Count,
				TotalDownloads = 0,
				Items = new List<RegistrationPage>(1) { page }
			};
		}


		/// <summary>
		/// Count, Lower and Upper always describe every stored version, but Items keeps only
		/// versions inside the inclusive range; with versions 1.0, 2.0 and 3.0, lower 1.5 and upper
		/// 3.0 give Count 3 and items 2.0 then 3.0.
		/// </summary>
		public async Task<RegistrationPage> GetRegistrationPageAsync(string packageId, NuGetVersion lower, NuGetVersion upper,
			CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Metadata, packageId);

			var searchResult = await _definitionStore.FindAsync(packageId, PackageVersionsFilter.All, token);

			var packages = searchResult.Item1;

			if (packages.Count == 0)
				throw Errors.PackageNotFound(Feed, packageId);

			// The store lists newest first, so the oldest version is the last one: the lower bound,
			// as on the index page.
			var page = new RegistrationPage()
			{
				Count = packages.Count,
				Lower = new NuGetVersion(packages[packages.Count - 1].Version),
				Upper = new NuGetVersion(packages[0].Version),
				Items = packages.Reverse().Where(x => x.Version.ToNuGetVersion() >= lower && x.Version.ToNuGetVersion() <= upper).Select(x => ToRegistrationPageItem(x)).ToList()
			};

			return page;
		}


		public async Task<RegistrationLeaf> GetRegistrationLeafAsync(string packageId, NuGetVersion version, CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Metadata, packageId);

			// The lookup uses the lower-case normalized version string, and a missing definition
			// becomes PackageNotFound for that id and version.
			var versionString = version.ToLowerNormalizedString();
			var pkg = await _definitionStore.FindAsync(packageId, versionString, token);

			if (pkg == null)
				throw Errors.PackageNotFound(Feed, packageId, version);

			return new RegistrationLeaf()
			{
				Downloads = (long)pkg.GetDownloads(),
				Listed = pkg.Listed,
				Published = pkg.Published,
				PackageContentUrl = ServiceIndex.PackageDownloadUrl(packageId, version).ToString(),
				RegistrationIndexUrl = ServiceIndex.RegistrationIndex(packageId).ToString(),
				RegistrationLeafUrl = ServiceIndex.RegistrationLeaf(packageId, version).ToString()
			};
		}


		/// <summary>
		/// An empty version list is reported as PackageNotFound instead of an empty result; each
		/// stored string is parsed into a NuGetVersion.
		/// </summary>
		public async Task<PackageContentVersions> GetVersionsAsync(string packageId, CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Metadata, packageId);

			IReadOnlyList<string> packages = await _definitionStore.GetVersionsAsync(packageId, token);

			if (packages.Count == 0)
				throw Errors.PackageNotFound(Feed, packageId);

			return new PackageContentVersions()
			{
				Versions = packages.Select(x => new NuGetVersion(x)).ToList()
			};
		}

		public async Task<SearchResource> SearchAsync(SearchOptions searchOptions = null,
			CancellationToken token = default)
		{
			// A null package id asks the authorization service for feed-level Metadata permission,
			// since a search spans many packages.
			await AuthorizeAsync(FeedPermission.Metadata, null);

			// A null options argument is replaced by default SearchOptions.
			var result = await _definitionStore.SearchAsync(searchOptions ?? new SearchOptions(), true, token);
			var packages = new List<SearchPackage>();
			foreach (var package in result.Packages)
			{
				// Each group is sorted newest first, so pv[0] supplies the package-level metadata
				// and version, and the version list also runs newest first.
				var pv = package.OrderByDescending(x => x.ComparableVersion).ToList();

				var id = pv[0];
				// This projection is lazy and only runs when ToList is called while the
				// SearchPackage is built.
				var versions = pv.Select(x => new SearchPackageVersion()
				{
					Downloads = (long)x.GetDownloads(),
					Version = new NuGetVersion(x.Version),
					RegistrationLeafUrl = ServiceIndex.RegistrationLeaf(package.Key, new NuGetVersion(x.Version)).ToString()
				});

				packages.Add(new SearchPackage()
				{
					RegistrationIndexUrl = ServiceIndex.RegistrationIndex(package.Key).ToString(),
					Id = id.Identifier,
					Title = id.Title,
					Version = new NuGetVersion(id.Version),
					Authors = id.Authors.Split(',').ToList(),
					Description = id.Description,
					IconUrl = id.IconUrl,
					LicenseUrl = id.LicenseUrl,
					ProjectUrl = id.ProjectUrl,
					Summary = id.Summary,
					Tags = id.GetTags(),
					TotalDownloads = 0,
					Versions = versions.ToList()
				});
			}

			return new SearchResource()
			{
				Data = packages,
				TotalHits = result.TotalCount,
				Context = SearchContext.Create(ServiceIndex.RegistrationBaseUrl.ToString())
			};
		}


		/// <summary>
		/// RequiresNew starts a unit of work separate from any ambient one; if the push throws,
		/// CompleteAsync is skipped and the unit is disposed without being completed.
		/// </summary>
		public async Task PushAsync(string apiKey, Stream packageStream, CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Upload, null, apiKey: apiKey);

			using (var uow = _uowManager.Begin(TransactionScopeOption.RequiresNew))
			{
                await Client.Publisher.PushAsync(packageStream, token);
                await uow.CompleteAsync();
            }
        }


		/// <summary>
		/// Follows the same order as PushAsync: authorize with the key, then delete inside a new
		/// unit of work that is completed only on success.
		/// </summary>
		public async Task DeleteAsync(string apiKey, string packageId, NuGetVersion version, CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Delete, null, apiKey: apiKey);

			using (var uow = _uowManager.Begin(TransactionScopeOption.RequiresNew))
			{
				await Client.Publisher.DeleteAsync(packageId, version, token);
				await uow.CompleteAsync();
			}
		}


		public async Task RelistAsync(string apiKey, string packageId, NuGetVersion version, CancellationToken token = default)
		{
			await AuthorizeAsync(FeedPermission.Relist, null, apiKey: apiKey);

			using (var uow = _uowManager.Begin(TransactionScopeOption.RequiresNew))
			{
				await Client.Publisher.RelistAsync(packageId, version, token);
				await uow.CompleteAsync();
			}
		}


		/// <summary>
		/// A non-empty key that exactly matches the feed's API key under ordinal, case-sensitive
		/// comparison returns at once; a null, empty or different key falls through to the
		/// authorization service, and a denial throws Unauthorized naming the permission.
		/// </summary>
		private async Task AuthorizeAsync(FeedPermission permission, string packageId, string apiKey = null)
		{
			if (!string.IsNullOrEmpty(apiKey))
			{
				if (string.Equals(Feed.ApiKey, apiKey, StringComparison.Ordinal))
				{
					return;
				}
			}

			if (!(await _feedAuthz.IsAuthorizedAsync(Feed, permission, packageId)))
				throw Errors.Unauthorized(Feed, permission.ToString());
		}
		

		/// <summary>
		/// Both the item and its catalog entry get the same download URL; CatalogUrl is left null
		/// and HasReadme false, and the download count comes from DownloadCount instead of
		/// GetDownloads.
		/// </summary>
		private RegistrationPageItem ToRegistrationPageItem(UiPackageDefinition pkg)
		{
			var ver = pkg.Version.ToNuGetVersion();

			var item = new RegistrationPageItem()
			{
                LeafUrl = ServiceIndex.RegistrationLeaf(pkg.Identifier, ver).ToString(),
				PackageContent = ServiceIndex.PackageDownloadUrl(pkg.Identifier, ver),
				CatalogEntry = new RegistrationCatalogEntry()
				{
					PackageId = pkg.Identifier,
					Version = ver,
					Title = pkg.Title,
					Summary = pkg.Summary,
					Authors = pkg.Authors,
					CatalogUrl = null,
					Description = pkg.Description,
					Downloads = (long)pkg.DownloadCount,
					HasReadme = false,
					IconUrl = pkg.IconUrl,
					Language = pkg.Language,
					LicenseUrl = pkg.LicenseUrl,
					Listed = pkg.Listed,
					MinClientVersion = pkg.MinClientVersion,
					PackageContent = ServiceIndex.PackageDownloadUrl(pkg.Identifier, ver),
                    ProjectUrl = pkg.ProjectUrl,
                    Published = pkg.Published,
					RequireLicenseAcceptance = pkg.RequireLicenseAcceptance,
                    Tags = pkg.GetTags(),
                    DependencyGroups = pkg.GetDependencyGroups()
                }
			};

			return item;
		}

		
	}
}
