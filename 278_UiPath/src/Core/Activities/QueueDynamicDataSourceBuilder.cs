/*
 * Supplies a design-time picker of Orchestrator queue definitions for one folder path. The
 * constructor decides how a chosen queue is stored: as a literal in-argument or as a bare name
 * string. GetDynamicDataSourceAsync resolves the folder, fetches its queues, caches them in
 * _queues and returns a filtered, sorted page. The converters look selected names up in that
 * cache, so they find nothing until a fetch has succeeded.
 */
namespace UiPath.Core.Activities
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Activities;
    using System.Activities.DesignViewModels;
    using System.Collections.Generic;
    using System.Threading;
    using UiPath.Shared.Activities.Services;
    using UiPath.Orchestrator.Client.Models;
    using UiPath.Shared.Activities;
    using UiPath.Core;
    using UiPath.Activities.Api.Base;
    using UiPath.Orchestrator.Client;

    internal class QueueDynamicDataSourceBuilder : FolderPathDynamicDataSourceBuilder
    {
        #region Properties

        internal DataSource<QueueDefinitionDto> QueueDataSource { get; set; }
        /// <summary>
        /// Holds the last successful fetch; both converters read it to turn a stored name back into
        /// a queue.
        /// </summary>
        protected ODataResponseListQueueDefinitionDto _queues;

        private bool _isArgument;
        public string _folderPath;

        #endregion


        #region Constructors

        public QueueDynamicDataSourceBuilder(IAccessProvider tokenProvider, IDesignServices designServices = null, string folderPath = null, bool isArgument = true) 
            : base(tokenProvider, designServices)
        {
            _isArgument = isArgument;
            _folderPath = folderPath;
            // Must run after _isArgument is assigned, since it picks the converter from that flag.
            ConfigureQueueTypeDataSource();
        }
        #endregion


        #region Public Methods

        public override async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            try
            {
                // Throwing here lands in the empty catch, so an init failure yields an empty list.
                if (!await EnsureInit(ct)) throw new Exception();
                var folderId = await GetFolderIdFromFolderPath(_folderPath);
                if (folderId != null)
                {
                    var queues = await _orchestrator.QueueDefinitions.GetQueueDefinitionsAsync(
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        folderId,
                        ct);
                    if (queues?.Value != null)
                    {
                        await SafeExecuteAsync(() => _queues = queues, ct);
                        // For searchText "inv", skip 10 and limit 5, this keeps names containing
                        // "inv" in any case, sorts them by name and returns items 11 to 15.
                        QueueDataSource.Data = _queues.Value
                            .Where(q => q.Name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                            .OrderBy(q => q.Name)
                            .Skip(skip)
                            .Take(limit)
                            .ToArray();
                        return QueueDataSource;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when the folder does not resolve, the response has no Value, or any
            // exception occurs.
            QueueDataSource.Data = Array.Empty<QueueDefinitionDto>();
            return QueueDataSource;
        }

        public async ValueTask<QueueDefinitionDto> GetQueueDefinitionByIdAsync(long? id)
        {
            var folderId = await GetFolderIdFromFolderPath(_folderPath);
            if (folderId != null)
            {
                // A null id becomes 0; unlike the list method, exceptions here reach the caller.
                return await _orchestrator.QueueDefinitions.GetByIdAsync(id.GetValueOrDefault(), orgUnitId: folderId);
            }

            return null;
        }
        #endregion


        #region Private Methods

        private void ConfigureQueueTypeDataSource()
        {
            if (_isArgument)
            {
                QueueDataSource = DataSourceBuilder<QueueDefinitionDto>
                    .WithId(s => s.Name)
                    .WithLabel(s => s.Name)
                    .WithSingleItemConverter(s => ArgumentFactoryHelper.CreateLiteralArgument(s.Name), s =>
                    {
                        // Maps back only when the stored argument yields a string value; otherwise
                        // the selection is null.
                        return s.TryGetInArgumentValue(out string value) ?
                            _queues?.Value
                            .FirstOrDefault(a => a.Name == value) :
                            null;
                    })
                    .Build();
            }
            else
            {
                // Stores the queue name itself as a string rather than wrapping it in an argument.
                QueueDataSource = DataSourceBuilder<QueueDefinitionDto>
                    .WithId(s => s.Name)
                    .WithLabel(s => s.Name)
                    .WithSingleItemConverter(s => s.Name, s =>
                    {
                        return _queues?.Value
                            .FirstOrDefault(a => a.Name == s);
                    })
                    .Build();
            }
        }
        #endregion
    }
}
