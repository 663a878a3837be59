/*
 * Supplies the searchable list of Orchestrator processes (releases) for a process-name picker.
 * Each query resolves the configured folder path to a folder id and fetches releases with a
 * Windows or Portable target framework in that folder. It caches the response, then filters, sorts
 * and pages it into a single DataSource instance that is reused across calls. The same cache lets
 * FindProcess map a stored literal argument back to its release.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Core.Activities;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class ProcessNameDynamicDataSourceBuilder : FolderPathDynamicDataSourceBuilder
    {
        private const string WindowsAndPortableReleaseFilter = "TargetFramework eq 'Windows' or TargetFramework eq 'Portable'";
        private const string PortableReleaseFilter = "TargetFramework eq 'Portable'";

        internal DataSource<ReleaseDto> DataSource { get; set; }

        /// <summary>
        /// Folder path resolved on every query; null is passed on to GetFolderIdFromFolderPath
        /// unchanged.
        /// </summary>
        public string _folderPath;

        /// <summary>
        /// Last successful fetch; FindProcess reads it, so it returns null before any query has
        /// succeeded.
        /// </summary>
        private ODataResponseListReleaseDto _processes;

        public ProcessNameDynamicDataSourceBuilder(IAccessProvider tokenProvider, IDesignServices designServices = null, string folderPath = null, int? orchestratorTimeout = null) : base(tokenProvider, designServices, orchestratorTimeout, true)
        {
            _folderPath = folderPath;
            ConfigureProcessNameDataSource();
        }
        /// <summary>
        /// Any failure (initialization returning false, an unresolved folder, a null response or a
        /// thrown exception) ends in the same empty result rather than an error.
        /// </summary>
        public override async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            try
            {
                if (await EnsureInit(ct))
                {
                    if (await GetFolderIdFromFolderPath(_folderPath) is { } folderId)
                    {
                        var processes = await _orchestrator.Releases.GetReleasesAsync(null, GetReleaseFilter(), null, null, null, null, null, folderId, ct);

                        if (processes?.Value is not null)
                        {
                            await SafeExecuteAsync(() => _processes = processes, ct);
                            // Name match is case-insensitive: with searchText "inv", skip 0 and
                            // limit 10, names "Billing", "invoke" and "Invoice" yield "Invoice"
                            // then "invoke", never more than ten items.
                            DataSource.Data = _processes.Value
                                .Where(s => s.Name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                                .OrderBy(s => s.Name)
                                .Skip(skip)
                                .Take(limit)
                                .ToArray();
                            return DataSource;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            DataSource.Data = Array.Empty<ReleaseDto>();
            return DataSource;
        }

        private string GetReleaseFilter()
        {
            return WindowsAndPortableReleaseFilter;
        }

        /// <summary>
        /// creates the data source for model binding
        /// </summary>
        private void ConfigureProcessNameDataSource() =>
            DataSource = DataSourceBuilder<ReleaseDto>
                .WithId(s => s.Name)
                .WithLabel(s => string.IsNullOrEmpty(s.Name) ? s.ProcessKey : s.Name)
                .WithSingleItemConverter(s => ArgumentFactoryHelper.CreateLiteralArgument(s.Name), FindProcess)
                .Build();

        /// <summary>
        /// Only an argument whose value can be read as a literal is resolved, by exact,
        /// case-sensitive Name match against the cached releases; anything else, or no match, gives
        /// null.
        /// </summary>
        private ReleaseDto FindProcess(InArgument<string> argument)
        {
            if (InArgumentExtensions.TryGetInArgumentValue(argument, out string value))
            {
                return _processes?.Value?.FirstOrDefault(a => a.Name == value);
            }
            return null;
        }
    }
}
