using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.RestAPI;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Shared;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Models.Dtos;

namespace UiPath.Studio.Orchestrator.Folders.Services
{
    /// <summary>
    /// Reads the folders of the connected server and, for the current folder, its assets, queues
    /// and processes. The current folder stays the same across refreshes while it can be selected;
    /// otherwise the first selectable folder becomes current. Refreshes are serialized.
    /// </summary>
    public class FoldersService : IFoldersService
    {
        private const string FoldersPath = "/odata/Folders";
        private const string AssetsPath = "/odata/Assets";
        private const string QueuesPath = "/odata/QueueDefinitions";
        private const string ProcessesPath = "/odata/Releases";
        private const string UsersPath = "/odata/Robots";
        private const string MachinesPath = "/odata/Machines";
        private const string SessionsPath = "/odata/Sessions";
        private const string FolderHeader = "X-UIPATH-OrganizationUnitId";

        private readonly IRestApi _restApi;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public FoldersService(IRestApi restApi)
        {
            _restApi = restApi;
        }

        public event EventHandler<IFoldersContext> ContextChanged;

        public IFoldersContext Context { get; private set; }

        public Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default(CancellationToken))
            => RefreshAsync(connectionSettings, Context?.CurrentItem?.Id, cancellationToken);

        public Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, long folderId, CancellationToken cancellationToken = default(CancellationToken))
            => RefreshAsync(connectionSettings, (long?)folderId, cancellationToken);

        private async Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, long? folderId, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                FoldersContext context = null;
                if (connectionSettings?.HasData == true)
                {
                    var folders = await GetAsync<FolderResource>(connectionSettings, FoldersPath, cancellationToken);
                    var currentFolder = folders.FirstOrDefault(f => f.Id == folderId && f.IsSelectable)
                                        ?? folders.FirstOrDefault(f => f.IsSelectable);
                    if (currentFolder != null)
                    {
                        // The folder's resources are read in the folder named by this header.
                        _restApi.AddHeader(FolderHeader, currentFolder.Id.ToString());
                        currentFolder.Assets = await GetAsync<AssetResource>(connectionSettings, AssetsPath, cancellationToken);
                        currentFolder.Queues = await GetAsync<QueueResource>(connectionSettings, QueuesPath, cancellationToken);
                        currentFolder.Processes = await GetAsync<ProcessResource>(connectionSettings, ProcessesPath, cancellationToken);
                        foreach (var resource in currentFolder.Assets) resource.FolderPath = currentFolder.FullyQualifiedName;
                        foreach (var resource in currentFolder.Queues) resource.FolderPath = currentFolder.FullyQualifiedName;
                        foreach (var resource in currentFolder.Processes) resource.FolderPath = currentFolder.FullyQualifiedName;
                    }

                    context = new FoldersContext(connectionSettings, folders, currentFolder);
                }

                Context = context;
            }
            finally
            {
                _semaphore.Release();
            }

            ContextChanged?.Invoke(this, Context);
        }

        public async Task<IEnumerable<RobotsFromFolderModel>> GetUsersForCurrentFolderAsync(string nameFilter = null)
            => await GetInCurrentFolderAsync<RobotsFromFolderModel>(UsersPath + Query(Contains("UserName", nameFilter)));

        public async Task<IEnumerable<MachineDto>> GetMachinesForCurrentFolderAsync(long? robotId, string nameFilter = null)
            => await GetInCurrentFolderAsync<MachineDto>(MachinesPath + Query(
                robotId == null ? null : $"RobotIds/any(r: r eq {robotId})",
                Contains("Name", nameFilter)));

        public async Task<IEnumerable<MachineSessionRuntimeDto>> GetConnectedMachinesForCurrentFolderAsync(long machineId, TargetFramework targetFramework, long? robotId, string nameFilter = null)
            => await GetInCurrentFolderAsync<MachineSessionRuntimeDto>(SessionsPath + Query(
                $"MachineId eq {machineId}",
                robotId == null ? null : $"RobotId eq {robotId}",
                targetFramework == TargetFramework.Portable ? null : "Platform eq 'Windows'",
                Contains("MachineName", nameFilter)));

        /// <summary>The items of the collection in the current folder; none without a connection or a current folder.</summary>
        private async Task<IEnumerable<T>> GetInCurrentFolderAsync<T>(string path)
        {
            var context = Context;
            if (context?.ConnectionSettings == null || context.CurrentItem == null)
            {
                return new List<T>();
            }

            _restApi.AddHeader(FolderHeader, context.CurrentItem.Id.ToString());
            return await GetAsync<T>(context.ConnectionSettings, path, CancellationToken.None);
        }

        private static string Contains(string field, string text)
            => string.IsNullOrEmpty(text) ? null : $"contains({field},'{text.Replace("'", "''")}')";

        /// <summary>The OData filter of the conditions given (the null ones left out); empty when none is given.</summary>
        private static string Query(params string[] conditions)
        {
            var given = conditions.Where(c => c != null).ToArray();
            return given.Length == 0 ? string.Empty : "?$filter=" + Uri.EscapeDataString(string.Join(" and ", given));
        }

        /// <summary>
        /// Reads the items of an OData collection; a response that is not a success throws with its
        /// status and content.
        /// </summary>
        private async Task<List<T>> GetAsync<T>(IOnlineServicesConnectionSettings connectionSettings, string path, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var response = await _restApi.ExecuteGetRequestAsync(connectionSettings, path);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpRequestException($"GET {path}: {(int)response.StatusCode} {response.StatusCode} {response.ErrorMessage ?? response.Content}");
            }

            return JsonConvert.DeserializeObject<ODataCollection<T>>(response.Content)?.Value ?? new List<T>();
        }

        private sealed class ODataCollection<T>
        {
            [JsonProperty("value")]
            public List<T> Value { get; set; }
        }
    }
}
