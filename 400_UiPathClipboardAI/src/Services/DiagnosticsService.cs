/*
 * Keeps the data-collection requests of one operation in a lock-guarded list and packages them as
 * a zip of JSON files. The zip is either sent through _jiraService with a summary, the caller's
 * description and user details, or saved to a file the user picks. SaveDataCollectionRequest
 * resets the list when an operation id changes and drops non-source requests when the destination
 * changes, so the list holds the source data plus the latest destination's requests. Readers copy
 * the list to an array under the lock and then build the archive outside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Models;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services
{
    internal class DiagnosticsService : IDiagnosticsService
    {
        private const string Filter = "Zip Files (*.zip)| *.zip";
        
        private readonly IJiraService _jiraService;
        private readonly IUserIdentityProvider _userIdentityProvider;
        private readonly IFileSystemService _fileSystemService;
        private readonly IWindowBuilderService _windowBuilderService;
        /// <summary>
        /// Guards _dataCollectionRequests; GetCurrentOperationId and GetCurrentDestinationId read
        /// the list without locking and are only called inside SaveDataCollectionRequest's lock.
        /// </summary>
        private readonly object _lockObject = new object();
        private List<DataCollectionRequest> _dataCollectionRequests = new List<DataCollectionRequest>();

        public DiagnosticsService(IJiraService jiraService, IUserIdentityProvider userIdentityProvider, IFileSystemService fileSystemService, IWindowBuilderService _windowBuilderService)
        {
            _jiraService = jiraService;
            _fileSystemService = fileSystemService;
            _userIdentityProvider = userIdentityProvider;
            this._windowBuilderService = _windowBuilderService;
        }

        public void SaveDataCollectionRequest(DataCollectionRequest request)
        {
            lock (_lockObject)
            {
                // An empty list reports a null operation id, so a request with an id starts a
                // fresh list. For example, a list for operation A receiving a request for B
                // becomes just that B request.
                if (GetCurrentOperationId() != request.OperationId)
                {
                    _dataCollectionRequests = new List<DataCollectionRequest>();
                }
                // Source data survives a destination switch: [Source, Destination d1] plus a
                // request for d2 becomes [Source, new request].
                if (GetCurrentDestinationId() != request.DestinationId)
                {
                    _dataCollectionRequests.RemoveAll(r => r.Type != DataCollectionType.SourceData);
                }
                _dataCollectionRequests.Add(request);
            }
        }

        public async Task SendDataCollectionDiagnosticsAsync(string description, CancellationToken token)
        {
            // The snapshot is null when nothing is stored, and then nothing is sent.
            var dataCollectionRequests = GetSyncDataCollectionRequests();
            if (dataCollectionRequests.IsNullOrEmpty())
            {
                return;
            }

            // Every stored request shares this operation id, because a new id resets the list; it
            // names the zip.
            var id = dataCollectionRequests.First().OperationId;
            var archiveStream = GetArchiveStream(dataCollectionRequests);
            try
            {
                // Takes the first source name and the last destination name, giving for example
                // "Copied from A to B". The " to" part is left out when the destination name is
                // blank.
                var sourceName = dataCollectionRequests.FirstOrDefault(r => r.Type == DataCollectionType.SourceData)?.Name;
                var destinationName = dataCollectionRequests.LastOrDefault(r => r.Type == DataCollectionType.DestinationData)?.Name;
                var summary = $"Copied from {sourceName}";
                if (!destinationName.IsNullOrWhiteSpace())
                {
                    summary += $" to {destinationName}";
                }

                var userInfo = await GetUserInfo();

                description += userInfo;

                var filename = id + ".zip";

                var request = new JiraRequest(summary, description, archiveStream, filename);
                await _jiraService.SendJiraRequestAsync(request, token);
            }
            finally
            {
                // Disposes the archive whether sending succeeds or throws.
                archiveStream?.Dispose();
            }
        }

        public bool HasDataCollection()
        {
            return !GetSyncDataCollectionRequests().IsNullOrEmpty();
        }

        public bool DownloadDataCollectionArchive()
        {
            var dataCollectionRequests = GetSyncDataCollectionRequests();
            if (dataCollectionRequests.IsNullOrEmpty())
            {
                return false;
            }

            var operationId = dataCollectionRequests.First().OperationId;
            var downloadsFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var fileDialogOptions = new FileDialogOptions(isSaveDialog: true, filter: Filter, fileName: operationId + ".zip", title: UiPath_ClipboardAI.DownloadDiagnostics, initialDirectory: downloadsFolder);
            var fileDialog = _windowBuilderService.CreateFileDialog(fileDialogOptions);

            // ShowDialog returns a nullable bool; null or false counts as cancelled, and no
            // archive is built.
            var isFileSelected = fileDialog.ShowDialog();

            if (!isFileSelected.HasValue || !isFileSelected.Value)
            {
                return false;
            }

            // The result is whatever TryWriteStream reports; the archive stream is disposed after
            // writing.
            using (var stream = GetArchiveStream(dataCollectionRequests))
            {
                return _fileSystemService.TryWriteStream(fileDialog.FileName, stream);
            }
        }

        private DataCollectionRequest[] GetSyncDataCollectionRequests()
        {
            lock (_lockObject)
            {
                // Returns null rather than an empty array, which callers test with IsNullOrEmpty.
                if (_dataCollectionRequests == null || !_dataCollectionRequests.Any())
                {
                    return null;
                }

                return _dataCollectionRequests.ToArray();
            }
        }

        private string GetCurrentOperationId()
        {
            return _dataCollectionRequests.FirstOrDefault()?.OperationId;
        }

        private string GetCurrentDestinationId()
        {
            return _dataCollectionRequests
                .FirstOrDefault(r => r.Type != DataCollectionType.SourceData && !r.DestinationId.IsNullOrEmpty())?
                .DestinationId;
        }

        private Stream GetArchiveStream(IEnumerable<DataCollectionRequest> dataCollectionRequests)
        {
            var archiveMemoryStream = new MemoryStream();
            // leaveOpen is true, so disposing the ZipArchive at the end of the method finishes the
            // zip without closing the memory stream returned to the caller.
            using var archiveFileStream = new ZipArchive(archiveMemoryStream, ZipArchiveMode.Create, true);

            // Holds one counter per DataCollectionType value, indexed by the value cast to int, so
            // repeated types get distinct entry names.
            var count = new int[Enum.GetNames(typeof(DataCollectionType)).Length];

            foreach (var request in dataCollectionRequests)
            {
                var json = request.Data.GetDataCollectionWithScaledDownImages().ToJson(withoutTypeInformation: true);
                var fileName = GetFileName(request.Type, request.OperationId, count[(int)request.Type]);
                count[(int)request.Type] += 1;
                using (var fileStream = archiveFileStream.CreateEntry(fileName, CompressionLevel.Optimal).Open())
                using (var writer = new StreamWriter(fileStream))
                {
                    writer.Write(json);
                    writer.Flush();
                }
            }

            return archiveMemoryStream;
        }

        /// <summary>
        /// The first entry of a type has no suffix. For operation X, the DestinationData entries
        /// become "DestinationData - X.json", then "DestinationData (1) - X.json".
        /// </summary>
        private string GetFileName(DataCollectionType dataCollectionType, string operationId, int count)
        {
            var name = dataCollectionType.ToString();
            if (count > 0)
            {
                name += $" ({count})";
            }
            name += $" - {operationId}.json";

            return name;
        }

        private async Task<string> GetUserInfo()
        {
            // Uses CancellationToken.None, so the caller's token does not cancel this lookup. A
            // null user yields a fallback line instead of name and email.
            var user = await _userIdentityProvider.GetUserInfoAsync(CancellationToken.None);
            return user != null
                ? $"{Environment.NewLine}User name: {user.GetUserFullName()};{Environment.NewLine}User email: {user.Email}"
                : $"{Environment.NewLine}Could not get the user info";
        }
    }
}
