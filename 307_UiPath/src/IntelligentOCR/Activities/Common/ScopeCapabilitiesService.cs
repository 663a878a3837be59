using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;
using UiPath.IntelligentOCR.Activities.Configuration;
using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.IntelligentOCR.Activities.Utils;

namespace UiPath.IntelligentOCR.Activities.Common
{
    /// <summary>
    /// Keeps the taxonomy configuration's capability entries in step with the extractor items of a
    /// WorkflowItemsPresenter. Adds and removes are batched and throttled.
    /// </summary>
    internal class ScopeCapabilitiesService<T, TConfig> : IScopeCapabilitiesService where T : IPersistedActivity where TConfig : ICapabilitiesConfiguration
    {
        private readonly IConfigurationService<TConfig> _configurationService;
        /// <summary>
        /// Events arriving within this window are coalesced into one handling pass.
        /// </summary>
        private readonly TimeSpan _throttlePeriod = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Serializes access to _modelItemActions between queued handlers of overlapping collection
        /// events.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds the pending net action per item. An item both added and removed inside a window
        /// cancels out.
        /// </summary>
        private readonly Dictionary<ModelItem, NotifyCollectionChangedAction> _modelItemActions = new Dictionary<ModelItem, NotifyCollectionChangedAction>();
        private readonly bool _initCapabilities;
        private WorkflowItemsPresenter _workflowItemsPresenter;
        private readonly PersistenceIdGenerator _persistenceIdGenerator = new PersistenceIdGenerator();

        public ScopeCapabilitiesService(IConfigurationService<TConfig> configurationService, bool initCapabilities = true)
        {
            _configurationService = configurationService;
            _initCapabilities = initCapabilities;
        }

        /// <summary>
        /// Subscription to CollectionChanged waits until the presenter is loaded, and the handler
        /// is detached on Unload.
        /// </summary>
        public void Init(WorkflowItemsPresenter workflowItemsPresenter)
        {
            _workflowItemsPresenter = workflowItemsPresenter;

            // when the detach extractor scope is deleted multiple times/detached from parent, remove the collection changed event
            // causing memory leaks otherwise in ux
            _workflowItemsPresenter.Unloaded += (sender, args) =>
            {
                _workflowItemsPresenter.Items.CollectionChanged -= ItemsOnCollectionChanged;
            };

            if (_workflowItemsPresenter.IsLoaded)
            {
                OnWorkflowItemsPresenterLoaded();
            }
            else
            {
                _workflowItemsPresenter.Loaded += (sender, args) => OnWorkflowItemsPresenterLoaded();
            }
        }

        /// <summary>
        /// Reads the configuration once, removes every item's capabilities, then writes it back
        /// once.
        /// </summary>
        public void RemoveActivities(IEnumerable<ModelItem> modelItems)
        {
            var taxonomyConfiguration = _configurationService.GetConfiguration();
            foreach (var modelItem in modelItems)
            {
                taxonomyConfiguration.RemoveCapabilities(modelItem.GetPersistenceId<T>());
            }
            _configurationService.SetConfiguration(taxonomyConfiguration);
        }

        public async Task InitCapabilitiesAsync(IEnumerable<ModelItem> modelItems)
        {
            // Items are processed sequentially so each read-modify-write of the configuration
            // completes before the next starts.
            foreach (var modelItem in modelItems)
                await InitCapabilities(modelItem).ConfigureAwait(false);
        }

        private async Task InitCapabilities(ModelItem modelItem)
        {
            var persistenceId = modelItem.GetPersistenceId<T>();
            try
            {
                var taxonomyConfiguration = _configurationService.GetConfiguration();
                // Existing entries are kept, which makes re-adding an item a no-op.
                if (taxonomyConfiguration.ContainsCapabilities(persistenceId))
                {
                    return;
                }
                await taxonomyConfiguration.AddCapabilities(persistenceId, modelItem);
                _configurationService.SetConfiguration(taxonomyConfiguration);
            }
            catch (Exception exception)
            {
                Trace.TraceError($"Error getting capabilities for {persistenceId}. Exception: {exception}");
                // The exception is logged and then rethrown, so HandleModelItemActions sees the
                // failure.
                throw;
            }
        }

        /// <summary>
        /// async void is needed for an event handler; all exceptions are caught here because they
        /// could not be observed otherwise.
        /// </summary>
        private async void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                IEnumerable<ModelItem> modelItems = null;

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // Pasted or duplicated items can carry an existing persistence id, so ids are
                    // made unique before capabilities are keyed by them.
                    _persistenceIdGenerator.EnsureUniquePersistenceIds(_workflowItemsPresenter.Items.Select(item => item.GetCurrentValue()).Cast<IPersistedActivity>());
                    modelItems = e.NewItems.OfType<ModelItem>();
                }

                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    modelItems = e.OldItems.OfType<ModelItem>();
                }

                // Capabilities configuration should not contain entries for extractors that are not present in the capabilities list
                // because that makes the taxonomy config to attempt merging taxonomies, which leads to incorrect results and unexpected state
                // Thus, we cannot add capabilities for newly added extractors if there are not taxonomies for them in preceding ExtractorScope
                // instance. We'll need to do it for the next scope instance instead. The only exception is when the preceding scope is empty,
                // in this case taxonomies will be empty, so calling AddCapabilities will result in a no-op from the user's perspective
                // (NOTE: VALID ONLY FOR EXTRACTOR SCOPE!!!)
                if (_initCapabilities)
                {
                    // Actions other than Add and Remove leave modelItems null, which
                    // AddModelItemActions ignores.
                    await AddModelItemActions(e.Action, modelItems?.ToArray()).ConfigureAwait(false);
                    // wait for throttle period in case more collection changed events arriving
                    await Task.Delay(_throttlePeriod);
                    await HandleModelItemActions().ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError($"An error occured when handling extractor collection change: {exception}");
            }
        }

        private async Task AddModelItemActions(NotifyCollectionChangedAction actionType, params ModelItem[] modelItems)
        {
            if (modelItems == null || !modelItems.Any())
                return;
            await _semaphoreSlim.WaitAsync();
            try
            {
                foreach (var modelItem in modelItems)
                {
                    // A second event for the same item toggles it off; for example Add followed by
                    // Remove within 500 ms leaves nothing to do.
                    if (_modelItemActions.ContainsKey(modelItem))
                        _modelItemActions.Remove(modelItem);
                    else
                        _modelItemActions.Add(modelItem, actionType);
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private async Task HandleModelItemActions()
        {
            // This count check runs outside the semaphore, so it only skips work early. The loop
            // below still runs under the lock.
            if (_modelItemActions.Count == 0)
                return;
            await _semaphoreSlim.WaitAsync();
            try
            {
                foreach (var modelItemAction in _modelItemActions)
                {
                    if (modelItemAction.Value == NotifyCollectionChangedAction.Add)
                    {
                        try
                        {
                            await InitCapabilitiesAsync(new[] { modelItemAction.Key }).ConfigureAwait(false);
                        }
                        catch (Exception)
                        {
                            // Already logged by InitCapabilities; the entry is dropped so the rest still apply.
                        }
                    }

                    if (modelItemAction.Value == NotifyCollectionChangedAction.Remove)
                    {
                        RemoveActivities(new[] { modelItemAction.Key });
                    }
                }
                // A failed add is logged and dropped. If a remove throws, the pending actions stay
                // queued for the next pass.
                _modelItemActions.Clear();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Fixes ids for the items already present before new additions start being handled.
        /// </summary>
        private void OnWorkflowItemsPresenterLoaded()
        {
            _persistenceIdGenerator.EnsureUniquePersistenceIds(_workflowItemsPresenter.Items.Select(item => item.GetCurrentValue()).Cast<IPersistedActivity>());

            _workflowItemsPresenter.Items.CollectionChanged += ItemsOnCollectionChanged;
        }
    }
}
