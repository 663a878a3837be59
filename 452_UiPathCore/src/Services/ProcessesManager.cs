/*
 * Wraps a NuGet package feed as a tenant-aware store of process packages for listing, filtering,
 * paging, version lookup, upload and deletion. The constructor takes the feed location from the
 * tenant's "DeploymentUrl" setting, or else from the app's "packagesPath" setting under the base
 * directory. Queries go through a lazily created repository for that location, while pushes and
 * deletes go through a fresh PackageServer built on the same location. Paged queries count the
 * full match first, then ApplyPagination sorts by a named column and cuts a page of at most 100.
 * Deleting a package first removes the release versions that use it, through the supplied
 * ReleasesManager.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Runtime.Session;
using NuGet;
using UiPath.Core.Extensions;
using UiPath.Core.Model;

namespace UiPath.Core.Services
{
    public class ProcessesManager : DomainServiceBase
    {
        /// <summary>
        /// Used as the page size when the requested size is zero or above 100; ApplyPagination
        /// compares against the literal 100, not this field.
        /// </summary>
        private static int s_defaultPageSize = 100;
        private readonly IAbpSession _abpSession;
        private readonly ISettingManager _settingManager;
        /// <summary>
        /// Cached repository, created on the first call to GetNugetPackageRepository and reused for
        /// the life of this instance.
        /// </summary>
        private IPackageRepository _nugetPackageRepository;
        /// <summary>
        /// Per instance, set by the constructor from its own tenant's setting.
        /// </summary>
        private string s_deploymentPath;

        public ProcessesManager(ISettingManager settingManager, IAbpSession abpSession)
        {
            _abpSession = abpSession;
            _settingManager = settingManager;
            
            // With no session the tenant id passed is null, and this lookup runs before the
            // warning below is logged.
            var value = _settingManager.GetSettingValue("DeploymentUrl", _abpSession?.TenantId);
            if (_abpSession == null)
            {
                Logger.Warn("No session for ProcessesManager constructor");
            }
            if (string.IsNullOrEmpty(value))
            {
                // The "~" in the config value becomes ".", so a value such as "~/Packages"
                // resolves under the application base directory; base "C:\app\" gives
                // "C:\app\./Packages". The key must exist in appSettings, or Replace is called on
                // null.
                s_deploymentPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["packagesPath"].Replace("~", "."));
            }
            else
            {
                // A tenant setting is used verbatim, so it must be an absolute URI or rooted path
                // for GetNugetPackageRepository to accept it.
                s_deploymentPath = value;
            }
        }

        public QueryResult<UiProcess> FindFiltered(string containsFilter, string sortExpression, bool ascending, int skip,
                                                  int pageSize)
        {
            // Narrows the feed by the contains filter, then keeps only latest-version packages,
            // collapsed to one per id.
            var query = GetNugetPackageRepository().BuildFilteredQuery(containsFilter);
            //we need only the latest packages
            query = query.Where(x => x.IsLatestVersion).AsCollapsed().AsQueryable();
            //we need the total number here
            var totalCount = query.Count();
            var page = ApplyPagination(query, sortExpression, ascending, skip, pageSize);
            return new QueryResult<UiProcess>(page.Select(p => p.ToUiProcess()), totalCount);
        }

        /// <summary>
        /// When a key's exact version is listed, returns the newest non-prerelease version of its
        /// package; otherwise returns the package found by id alone. Unknown ids are dropped, and a
        /// null input yields an empty list.
        /// </summary>
        public List<UiFullProcessKey> GetLatestProcessVersion(IEnumerable<UiFullProcessKey> fullProcessKeys)
        {
            if (fullProcessKeys == null)
                return new List<UiFullProcessKey>();

            var latestPackages = new List<UiFullProcessKey>();
            var packagesNames = fullProcessKeys.Select(k => k.ToPackageName());
            // One batched update query covers all keys; the two false arguments exclude prerelease
            // versions and ask only for the newest update per package.
            var updatedPackages = GetNugetPackageRepository().GetUpdates(packagesNames, false,
                                                                        false);
            foreach (var fullProcessKey in fullProcessKeys)
            {
                if (PackageExists(fullProcessKey))
                {
                    IPackage p = updatedPackages.FirstOrDefault(lv => lv.Id == fullProcessKey.ProcessKey);
                    // No update means the requested version is already the newest, so the key
                    // itself is kept.
                    var latestProcessKey = p == null ? fullProcessKey : p.ToFullProcessKey();

                    // Keys are compared by ProcessKey, so two input versions of one package yield
                    // a single entry here.
                    if (latestPackages.Any(pk => pk.ProcessKey == latestProcessKey.ProcessKey) == false)
                        latestPackages.Add(latestProcessKey);
                }
                else
                {
                    // Reached when the exact version is missing or unlisted; the package is then
                    // looked up by id alone.
                    var p = GetNugetPackageRepository().FindPackage(fullProcessKey.ProcessKey);
                    if (p != null)
                    {
                        latestPackages.Add(p.ToFullProcessKey());
                    }
                }
            }
            return latestPackages;
        }

        public UiFullProcessKey GetLatestProcessVersion(UiFullProcessKey fullProcessKey)
        {
            // Yields null when the package id is not in the feed at all.
            return GetLatestProcessVersion(new[] { fullProcessKey }).FirstOrDefault();
        }

        /// <summary>
        /// UiProcess parses each input string into an id and a version. Only exact version matches
        /// are returned, each flagged with whether it is the newest version of its id. A null input
        /// returns null rather than an empty sequence.
        /// </summary>
        public IEnumerable<UiProcess> GetUiProcessListFixLatest(IEnumerable<string> nameVersionProcessInfo)
        {
            if (nameVersionProcessInfo == null)
                return null;

            var processes = new List<UiProcess>();
            foreach (var packageVersion in nameVersionProcessInfo)
            {
                var crtPackageInfo = new UiProcess(packageVersion);
                var packages =
                    GetNugetPackageRepository()
                        .FindPackagesById(crtPackageInfo.Id)?.ToList()
                        .OrderBy(p => p.Id).ThenBy(p => p.Version);

                if (packages != null && packages.Any())
                {
                    // AsCollapsed keeps one package per id, the latest; every package here shares
                    // one id, so a single item remains.
                    var latestPackage = packages.AsCollapsed().Single();
                    var matchedPackage = packages.SingleOrDefault(p => p.Version.ToString() == crtPackageInfo.Version);

                    if (matchedPackage != null)
                    {
                        // The flag is true only when the matched package is the same object as the
                        // collapsed latest package.
                        processes.Add(matchedPackage.ToUiProcess(matchedPackage == latestPackage));
                    }
                }
            }
            return processes;
        }

        public IEnumerable<UiProcess> GetUiProcessList(IEnumerable<string> basicProcessInfo)
        {
            // Built up front but enumerated only by the no-input branch below, sorted by id.
            var query = GetNugetPackageRepository().GetPackages().OrderBy(p => p.Id);
            Task<IEnumerable<IPackage>> packageTask = null;

            if (basicProcessInfo != null && basicProcessInfo.Any())
            {

                // With input, each entry is resolved to its exact id and version; missing and
                // unlisted packages are skipped, and Contains drops repeats while keeping input
                // order.
                packageTask = Task.Factory.StartNew(() =>
                {
                    var packages = new List<IPackage>();
                    foreach (var packageVersion in basicProcessInfo)
                    {
                        var crtPackageInfo = new UiProcess(packageVersion);
                        var package = GetNugetPackageRepository().FindPackage(crtPackageInfo.Id, new SemanticVersion(crtPackageInfo.Version));
                        if (package != null && package.IsListed() && !packages.Contains(package))
                        {
                            packages.Add(package);
                        }
                    }
                    return packages.AsEnumerable();
                });
            }
            else
            {
                // Without input, every listed package is loaded; a failure here is logged and
                // gives an empty list instead of an exception.
                packageTask = Task.Factory.StartNew<IEnumerable<IPackage>>(() =>
                {
                    try
                    {
                        return query.Where(p => p.IsListed()).ToList();
    }
                    catch (Exception e)
                    {
                        Logger.Error(e.Message, e.GetBaseException());
                        return new List<IPackage>();
                    }
                    
                });
            }
            try
            {
                // Result blocks until the task ends, and an exception from the input branch
                // arrives wrapped in an AggregateException, which is logged and rethrown. The
                // Select is deferred, so ToUiProcess runs only when the caller enumerates.
                return packageTask.Result?.Select(p => p.ToUiProcess());

            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
        }

        public UiProcess GetProcess(UiFullProcessKey packageKey)
        {
            // Returns null when the exact version is absent or unlisted.
            var p = GetNugetPackageRepository().FindPackage(packageKey.ProcessKey, new SemanticVersion(packageKey.Version));
            if (p != null && p.IsListed())
            {
                return p.ToUiProcess();
            }
            return null;
        }

        /// <summary>
        /// Returns one page of a package's listed versions, sorted by version, each marked IsActive
        /// when a release uses that version string. totalCount counts every listed version before
        /// paging, and pageSize 0 falls back to 100.
        /// </summary>
        public QueryResult<UiProcess> GetProcessVersions(string packageId, ReleasesManager releasesManager, bool ascending = false, int skip = 0, int pageSize = 0)
        {
            var usedPackageVersions = releasesManager.GetUsedPackageVersionsByPackageId(packageId);
            // Ids match ignoring case; ToList loads them before IsListed runs, so the listing
            // check happens in memory.
            var listedPackages = GetNugetPackageRepository().GetPackages().Where(p => string.Compare(p.Id, packageId, StringComparison.OrdinalIgnoreCase) == 0).ToList().Where(p => p.IsListed());
            var query = listedPackages.AsQueryable();
            
            var totalCount = query.Count();
            var processes =
                ApplyPagination(query, "Version", ascending, skip, pageSize).Select(p => p.ToUiProcess()).ToList();
            // If releases use only "1.0.2", the 1.0.2 entry gets IsActive true and 1.0.1 gets
            // false.
            processes.ForEach(x => x.IsActive = usedPackageVersions.Contains(x.Version.ToString()));
            return new QueryResult<UiProcess>(processes, totalCount);
        }

        /// <summary>
        /// True only for an exact id and version match that is listed.
        /// </summary>
        public bool PackageExists(UiFullProcessKey fullProcessKey)
        {
            var p = GetNugetPackageRepository().FindPackage(fullProcessKey.ProcessKey, new SemanticVersion(fullProcessKey.Version));
            return p != null && p.IsListed();
        }

        /// <summary>
        /// Checks the id alone, with no version or listing test.
        /// </summary>
        public bool IsPackageDefined(string packageKey)
        {
            var package = GetNugetPackageRepository().FindPackage(packageKey);
            return package != null;
        }

        /// <summary>
        /// Release versions tied to the process are removed and awaited before the package is
        /// deleted, so a failure there leaves the package in place.
        /// </summary>
        public async Task DeleteProcess(string processKey, ReleasesManager releasesManager)
        {
            await releasesManager.DeleteReleaseVersionsByProcessVersion(processKey);

            var packageId = default(string);
            var packageVersion = default(string);
            var apiKey = default(string);

            {
                // GetPackageIdentifiers splits the process key into the package id (Item1) and
                // version (Item2).
                var packageIdentifiers = processKey.GetPackageIdentifiers();
                packageId = packageIdentifiers.Item1;
                packageVersion = packageIdentifiers.Item2;
                apiKey = _settingManager.GetSettingValue("apiKey", _abpSession?.TenantId);
        }
            // Uses the tenant's "apiKey" setting; with no session the tenant id is null.
            GetPackageServer().DeletePackage(apiKey, packageId, packageVersion);

        }

        public long Count()
        {
            // Unlike FindFiltered, this counts every package the empty-filter query returns, with
            // no latest-version reduction.
            return GetNugetPackageRepository().BuildFilteredQuery(string.Empty).Count();
        }

        public void UploadPackage(Stream packageStream)
        {
            var server = GetPackageServer();
            // Length is read before ZipPackage consumes the stream, so the stream must support
            // Length; the size is sent with the push.
            var size = packageStream.Length;
            var package = new ZipPackage(packageStream);
            var apiKey = _settingManager.GetSettingValue("apiKey", _abpSession?.TenantId);
            // Pushes with the tenant's "apiKey" setting and a timeout of 60 * 1000 ms, one minute.
            server.PushPackage(apiKey, package, size, 60 * 1000, true);
        }

        private PackageServer GetPackageServer()
        {
            var factory = PackageRepositoryFactory.Default;
            var repo = factory.CreateRepository(s_deploymentPath);
            var source = repo.Source;
#pragma warning disable 612
            var server = new PackageServer(source, "UiPath");
#pragma warning restore 612
            return server;
        }

        /// <summary>
        /// Generic over the key type so the expression keeps its real property type; either call
        /// replaces any earlier ordering.
        /// </summary>
        private static IQueryable<IPackage> ApplySorting<TProperty>(IQueryable<IPackage> query, bool ascending, System.Linq.Expressions.Expression<Func<IPackage, TProperty>> sortExpression)
        {
            if (ascending)
            {
                query = query.OrderBy(sortExpression);
            }
            else
            {
                query = query.OrderByDescending(sortExpression);
            }
            return query;
        }

        private IQueryable<IPackage> ApplyPagination(IQueryable<IPackage> query, string sortExpression, bool ascending, int skip, int pageSize)
        {
            // Names match exactly and case-sensitively; any other value, null included, leaves the
            // query unsorted before Skip and Take.
            if (sortExpression == "Id")
            {
                query = ApplySorting(query, ascending, p => p.Id);
            }
            if (sortExpression == "Version")
            {
                query = ApplySorting(query, ascending, p => p.Version);
            }
            if (sortExpression == "Description")
            {
                query = ApplySorting(query, ascending, p => p.Description);
            }
            if (sortExpression == "Published")
            {
                query = ApplySorting(query, ascending, p => p.Published);
            }
            query = query.Skip(skip);

            // A pageSize of 0 or 500 becomes 100, while 50 stays 50.
            if (pageSize == 0 || pageSize > 100)
                pageSize = s_defaultPageSize;
            query = query.Take(pageSize);

            return query;
        }

        private bool IsValidUrl(string url)
        {
            Uri validatedUri;
            // Only absolute URIs pass: "Packages" fails, while an http URL or a rooted path such
            // as "C:\Packages" succeeds.
            return (Uri.TryCreate(url, UriKind.Absolute, out validatedUri));
        }

        /// <summary>
        /// Created once per instance from the instance path; a non-absolute path throws on first use.
        /// </summary>
        private IPackageRepository GetNugetPackageRepository()
        {
            if (_nugetPackageRepository == null)
            {
                // A throw leaves the field null, so each later call checks again and throws again.
                if (IsValidUrl(s_deploymentPath) == false)
                    throw new Exception($"Invalid deployment url: {s_deploymentPath}");
                _nugetPackageRepository = PackageRepositoryFactory.Default.CreateRepository(s_deploymentPath);
            }

            return _nugetPackageRepository;
        }
    }
}
