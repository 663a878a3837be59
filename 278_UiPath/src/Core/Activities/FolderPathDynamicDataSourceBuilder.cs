/*
 * Supplies a searchable, pageable list of Orchestrator folders for a folder path field at design
 * time. Each query reads the Orchestrator URL from the access provider, builds a client, fetches
 * the current user's folders and stores the client and the list together under a semaphore. The
 * query result is then filtered, sorted and paged from that cached list. The data source's
 * converters and GetFolderIdFromFolderPath read the same cached list, so they return null until a
 * query has loaded it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using UiPath.Activities.Api.Base;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;
using UiPath.Shared.Orchestrator;
using UiPath.Studio.Activities.Api;

namespace UiPath.Core.Activities
{
    internal class FolderPathDynamicDataSourceBuilder : IDynamicDataSourceBuilder
    {
        private readonly bool _isArgument;

        /// <summary>
        /// Lets one caller at a time into SafeExecuteAsync, so _orchestrator and _folders are
        /// replaced as a pair.
        /// </summary>
        protected readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
        protected readonly IAccessProvider _tokenProvider;
        protected readonly IWorkflowDesignApi _workflowDesignApi;
        private readonly int _orchestratorTimeout;
        private readonly Func<IWorkflowDesignApi, Task<long?>> _getFolderPathId;
        protected OrchestratorActivitiesClient _orchestrator;
        protected IList<ExtendedFolderDto> _folders;

        internal DataSource<ExtendedFolderDto> FolderDataSource { get; set; }

        public FolderPathDynamicDataSourceBuilder(
            IAccessProvider tokenProvider,
            IDesignServices designServices = null,
            int? orchestratorTimeout = null,
            bool isArgument = true)
        {
            _isArgument = isArgument;
            _tokenProvider = tokenProvider;
            _workflowDesignApi = designServices.GetService<IWorkflowDesignApi>();
            _orchestratorTimeout = orchestratorTimeout ?? OrchestratorConstants.DefaultOrchestratorTimeout;
            ConfigureFolderPathDataSource();

            // Gets the folder id from the design API only when the OrchestratorFolderServiceV1
            // feature is present. A missing API or feature gives null, which
            // GetFolderIdFromFolderPath then replaces with the personal workspace.
            _getFolderPathId = async (workflowDesignApi) =>
                ((_workflowDesignApi?.HasFeature("OrchestratorFolderServiceV1") ?? false)
                    ? await _workflowDesignApi.OrchestratorFolderService?.GetCurrentOrchestratorFolderId()
                    : null);
        }

        /// <summary>
        /// Reloads the folders on every call. Any exception, including cancellation, a bad URL or a
        /// null search text reaching Contains, is swallowed and gives an empty data set.
        /// </summary>
        public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            var existsTenant = false;
            try
            {
                existsTenant = await EnsureInit(ct);
                if (existsTenant)
                {
                    // Filters on the full path but sorts by display name. Example: folders
                    // Finance, Shared/Finance and HR with search fin, skip 1 and limit 10 keep the
                    // two Finance entries and return the second one in display-name order.
                    FolderDataSource.Data = _folders.Where(s => MatchesPattern(s, searchText)).OrderBy(s => s.DisplayName).Skip(skip).Take(limit).ToArray();
                    return FolderDataSource;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            FolderDataSource.Data = Array.Empty<ExtendedFolderDto>();
            return FolderDataSource;
        }

        /// <summary>Every match of the search text, unpaged.</summary>
        public ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText) => GetDynamicDataSourceAsync(searchText, int.MaxValue, 0);

        [Obsolete("Please use the override that supports pagination!")]
        public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default)
        {
            return await GetDynamicDataSourceAsync(searchText, limit, 0, ct);
        }

        /// <summary>
        /// Returns true only when a folder list was fetched. The new client and list then replace
        /// the cached ones together, while a null list leaves the old cache as it was.
        /// </summary>
        protected async Task<bool> EnsureInit(CancellationToken ct)
        {
            IList<ExtendedFolderDto> folders;
            // A null URL becomes an empty string, for which new Uri throws; the exception reaches
            // the caller's catch.
            var orchestratorUrl = await _tokenProvider.GetResourceUrl(OrchestratorConstants.OrchestratorScopeName, ct) ?? string.Empty;
            var orchestrator = new OrchestratorActivitiesClient(new Uri(orchestratorUrl), CreateHttpClient());
            if (orchestrator != null)
            {
                folders = await orchestrator.FoldersNavigation.GetAllFoldersForCurrentUserAsync(ct);
                if (folders != null)
                {
                    await SafeExecuteAsync(() =>
                    {
                        _orchestrator = orchestrator;
                        _folders = folders;
                    }, ct);
                    return true;
                }
            }
            return false;
        }

        protected async Task SafeExecuteAsync(Action action, CancellationToken cancellationToken)
        {
            try
            {
                await _semaphoreSlim.WaitAsync(cancellationToken);
                action();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Matching ignores case. A personal workspace also matches any part of the label My
        /// workspace, so searching work finds it even when its path lacks that text.
        /// </summary>
        private bool MatchesPattern(ExtendedFolderDto folder, string searchText)
        {
            return folder.FullyQualifiedName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase) ||
                   (IsPersonalWorkspace(folder) && "My workspace".Contains(searchText, StringComparison.InvariantCultureIgnoreCase));
        }

        private void ConfigureFolderPathDataSource()
        {
            // In argument mode, a selection becomes a literal InArgument<string> holding the full
            // path, and reading back takes the literal's value; otherwise the plain path string is
            // used. Both reverse lookups search _folders and give null before it is loaded or when
            // no path matches exactly.
            if (_isArgument)
            {
                FolderDataSource = DataSourceBuilder<ExtendedFolderDto>
                    .WithId(s => s.FullyQualifiedName)
                    .WithLabel(s => s.FullyQualifiedName)
                    .WithSingleItemConverter<InArgument<string>>
                    (
                        s => ArgumentFactoryHelper.CreateLiteralArgument<string>(s.FullyQualifiedName),
                        s => s.TryGetInArgumentValue(out var value)
                            ? _folders?.FirstOrDefault(a => a.FullyQualifiedName == value)
                            : null
                    ).Build();
            }
            else
            {
                FolderDataSource = DataSourceBuilder<ExtendedFolderDto>
                    .WithId(s => s.FullyQualifiedName)
                    .WithLabel(s => s.FullyQualifiedName)
                    .WithSingleItemConverter<string>
                    (
                        s => s.FullyQualifiedName,
                        s => _folders?.FirstOrDefault(a => a.FullyQualifiedName == s)
                    ).Build();
            }
        }

        /// <summary>
        /// IsPersonal takes precedence over FeedType: a folder with IsPersonal false and a
        /// personal-workspace feed type counts as not personal. A folder with neither set is not
        /// personal.
        /// </summary>
        private bool IsPersonalWorkspace(ExtendedFolderDto folder)
        {
            if (folder.IsPersonal.HasValue)
            {
                return folder.IsPersonal.Value;
            }

            if (folder.FeedType.HasValue)
            {
                return folder.FeedType.Value == FolderDtoFeedType.PersonalWorkspace;
            }

            return false;
        }

        /// <summary>
        /// Resolves a folder path to its id from the cached list only, without calling
        /// Orchestrator.
        /// </summary>
        public async Task<long?> GetFolderIdFromFolderPath(string folderPath)
        {
            if (_folders == null)
            {
                return null;
            }

            // An empty path means the current Studio folder, falling back to the first folder
            // whose IsPersonal is true; unlike IsPersonalWorkspace, FeedType is not checked here.
            if (string.IsNullOrEmpty(folderPath))
            {
                long? folderId = null;
                try
                {
                    folderId = await _getFolderPathId(_workflowDesignApi);
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    if (!folderId.HasValue)
                    {
                        folderId = _folders.FirstOrDefault(f => f.IsPersonal == true)?.Id;
                    }
                }
                return folderId;
            }

            // The path lookup is exact and case-sensitive; an unknown path returns null.
            return _folders.FirstOrDefault(f => f.FullyQualifiedName == folderPath)?.Id;
        }

        /// <summary>
        /// Builds a client whose request context uses an access provider created from
        /// _tokenProvider, with the constructor's timeout or the Orchestrator default.
        /// </summary>
        protected HttpClient CreateHttpClient()
        {
            var requestContext = new OrchestratorRequestContext
            {
                AccessProvider = new AccessProviderFactory().CreateAccessProvider(_tokenProvider),
            };
            return HttpClientFactory.Create(_orchestratorTimeout, requestContext);
        }
    }
}
