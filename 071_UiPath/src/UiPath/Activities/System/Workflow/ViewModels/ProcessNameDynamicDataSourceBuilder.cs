/*
 * Supplies the dropdown of Orchestrator releases (processes) for one folder, with server-side
 * filtering and client-side search and paging. GetDynamicDataSourceAsync resolves the folder path
 * to an id and fetches releases for that folder using the optional filter. It caches the response
 * in _processes, then filters, sorts and pages the names into DataSource. The converter set up in
 * the constructor maps a chosen release to a literal string argument. In the other direction it
 * looks the name up in the cached response, so that lookup works only after a fetch has succeeded.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Activities.ViewModels.Interfaces;
using System.Activities.DesignViewModels;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Core.Activities;
using UiPath.CoreIpc.NamedPipes;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;
using System.Threading;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class ProcessNameDynamicDataSourceBuilder : FolderPathDynamicDataSourceBuilder
    {
        public string _folderPath;
        internal DataSource<ReleaseDto> DataSource { get; set; }
        private readonly string _releaseFilter;
        private ODataResponseListReleaseDto _processes;
        private IDataSourceConfigured<ReleaseDto> _processNameDataSourceConfig;
        /// <summary>
        /// The constructor builds the data-source configuration immediately, so DataSource exists
        /// before the first fetch.
        /// </summary>
        public ProcessNameDynamicDataSourceBuilder(IAccessProvider tokenProvider,
                                                   string folderPathPropertyName,
                                                   IDesignServices designServices = null,
                                                   string folderPath = null,
                                                   string releaseFilter = null,
                                                   int? orchestratorTimeout = null)
            : base(tokenProvider, folderPathPropertyName, designServices, orchestratorTimeout, true)
        {
            _folderPath = folderPath;
            _releaseFilter = releaseFilter;
            ConfigureProcessNameDataSource();
        }

        public override IDataSourceConfig GetCurrentConfig()
        {
            return _processNameDataSourceConfig.GetCurrentConfig();
        }

        public async override ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            try
            {
                // The flag is cleared on every call and is set again only when the server answers
                // Forbidden.
                _shouldThrowValidationError = false;
                if (await EnsureInit(ct))
                {
                    long? folderId = await GetFolderIdFromFolderPath(_folderPath);
                    if (folderId != null)
                    {
                        var processes = await _orchestrator.Releases.GetReleasesAsync(filter: _releaseFilter, xUIPATHOrganizationUnitId: folderId, cancellationToken: ct);
                        if (processes?.Value != null)
                        {
                            await SafeExecuteAsync(() => _processes = processes, ct);
                            // Names are matched case-insensitively, sorted, then paged. For
                            // example, skip 20 and limit 10 return the 21st to 30th matching
                            // names. A null searchText makes Contains throw, which falls to the
                            // general catch and yields an empty list.
                            DataSource.Data = _processes.Value.Where(s => s.Name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase)).OrderBy(s => s.Name).Skip(skip).Take(limit).ToArray();
                            return DataSource;
                        }
                    }
                }
            }
            catch (Microsoft.Rest.HttpOperationException ex)
            {
                // A Forbidden response sets the validation flag, while every other failure,
                // including a missing folder id or an empty response, ends in an empty list.
                if (ex.Response.StatusCode == global::System.Net.HttpStatusCode.Forbidden)
                    _shouldThrowValidationError = true;
            }
            catch (Exception) { }
            // Each path that does not return earlier replaces the data with an empty array, so the
            // dropdown never shows results from a previous search.
            DataSource.Data = Array.Empty<ReleaseDto>();
            return DataSource;
        }

        private void ConfigureProcessNameDataSource()
        {
            // The label falls back to ProcessKey when Name is empty. The reverse conversion
            // returns null when the argument is not a literal, when nothing has been fetched yet,
            // or when no cached release has exactly that name.
            _processNameDataSourceConfig = DataSourceBuilder<ReleaseDto>
                .WithId(s => s.Name)
                .WithLabel(s => !string.IsNullOrEmpty(s.Name) ? s.Name : s.ProcessKey)
                .WithSingleItemConverter(
                    release => ArgumentFactoryHelper.CreateLiteralArgument<string>(release.Name),
                    result => result.TryGetInArgumentValue(out var value)
                        ? _processes?.Value.FirstOrDefault(a => a.Name == value)
                        : null
                );

            DataSource = _processNameDataSourceConfig.Build();
        }
    }
}
