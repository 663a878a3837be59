/*
 * Connects object-browser library operations to the open workflow designers. When the property
 * grid selects an activity whose designer shows object references, it attaches an info bar with
 * Unlink and Show buttons if one of the references resolves to a known object. Project-object
 * refresh notifications ask the grid to requery its selection, so the info bar can be recomputed.
 * AddToLibrary and RefreshLibraryContent run on the dispatcher and rely on ResolveDesigner to map
 * activity ids to designer controls. Adding brings the item into view and waits for it to load,
 * while refreshing only uses designers that are already loaded; both waits poll in fixed steps
 * with a time limit.
 */
using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow;
using System.Activities;
using Activity = System.Activities.Activity;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Contracts.Wrappers.Controls;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Wrappers;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserDesignerService : MarshalByRefServiceBase, IObjectBrowserDesignerProxyClient
    {
        /// <summary>
        /// Delay in milliseconds between polls in WaitUntil.
        /// </summary>
        internal const int WaitLoadStep = 200;
        /// <summary>
        /// Maximum number of delays in one WaitUntil call.
        /// </summary>
        internal const int WaitStepCount = 25;
        private readonly IDesignerMonitorDispatcher _designerMonitorDispatcher;
        private readonly IDesignerRepository _designerRepository;
        private readonly IDesignerSelection _designerSelection;
        private readonly IDispatcherService _dispatcherService;
        private readonly ICommandFactory _commandFactory;
        private readonly Func<FrameworkElement, IFrameworkElement> _frameworkElementWrapperFactory;
        private readonly IObjectBrowserWorkflowService _objectBrowserService;
        private readonly ITaskService _taskService;
        private readonly IDesignerPropertyGridInfoBarService _designerPropertyGridService;

        public ObjectBrowserDesignerService(IDispatcherService dispatcherService, IDesignerRepository designerRepository, IDesignerSelection designerSelection, IDesignerMonitorDispatcher designerMonitorDispatcher, IObjectBrowserWorkflowService objectBrowserService, ITaskService taskService, IDesignerPropertyGridInfoBarService designerPropertyGridService, ICommandFactory commandFactory, Func<FrameworkElement, IFrameworkElement> frameworkElementWrapperFactory)
        {
            _dispatcherService = dispatcherService;
            _designerRepository = designerRepository;
            _designerSelection = designerSelection;
            _designerMonitorDispatcher = designerMonitorDispatcher;
            _objectBrowserService = objectBrowserService;
            _taskService = taskService;
            _commandFactory = commandFactory;
            _designerPropertyGridService = designerPropertyGridService;
            _frameworkElementWrapperFactory = frameworkElementWrapperFactory;

            _designerPropertyGridService.SelectionChanged += _designerPropertyGridService_SelectionChanged;
            _designerMonitorDispatcher.RefreshProjectObjectsChanged += _designerMonitorDispatcher_RefreshProjectReferences;
        }

        private void _designerMonitorDispatcher_RefreshProjectReferences(string designerId)
        {
            // Asks the property grid to requery its selection for that designer, which can raise
            // SelectionChanged again and rebuild the info bar.
            _designerPropertyGridService.RequerySelections(designerId);
        }

        private void _designerPropertyGridService_SelectionChanged(object sender, PropertyGridInfoBarEventArgs e)
        {
            // Both the selected value must be an Activity and its view a DependencyObject;
            // otherwise e.Message is left unchanged.
            if (e.SelectedModelItem?.GetCurrentValue() is not Activity activity ||
                e.SelectedModelItem?.View is not DependencyObject designer)
                return;
            if (_objectBrowserService.IsObjectReferencesDesigner(designer)
                && _objectBrowserService.HasObjectReferences(activity))
            {
                try
                {
                    var references = _objectBrowserService.GetObjectReferences(activity);
                    // An empty reference array leaves the grid without an info bar.
                    if (references.Length is 0)
                        return;

                    // Only the first reference that HasObject accepts produces the message; for
                    // references [X, Y] with only Y known, the bar is built for Y.
                    foreach (var reference in references)
                    {
                        if (_objectBrowserService.HasObject(reference))
                        {
                            e.Message = new InfoBarMessage(Resources.PropertyGrid_ObjectBrowser_Infobar, GetInfoBarActions(designer, reference));
                            break;
                        }
                    }
                }
                // The method can throw an exception if the designer is disposed after calling IsObjectReferencesDesigner.
                catch (Exception ex)
                {
                    ex.Trace();
                }
            }
        }

        /// <summary>
        /// Iterator method: the two button descriptions are created only when the caller enumerates
        /// the actions.
        /// </summary>
        private IEnumerable<ActionControlDescription> GetInfoBarActions(DependencyObject designer, string reference)
        {
            yield return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = Resources.Unlink,
                Command = _commandFactory.CreateTaskCommand<DependencyObject>(UnlinkObject),
                CommandParameter = designer
            };

            yield return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = Resources.Show,
                Command = _commandFactory.CreateCommand(() => _objectBrowserService.FocusObject(null, reference)),
            };
        }

        private async Task UnlinkObject(DependencyObject designer) => await _objectBrowserService.UnlinkFromLibrary(designer);

        /// <summary>
        /// The cross-domain awaitable yields true once the dispatcher work finishes; there is no
        /// path that returns false.
        /// </summary>
        public AppDomainAwaitable<bool> AddToLibrary(string workflowId, string activityId)
            => new AppDomainAwaitable<bool>(async ct =>
            {
                await _dispatcherService.InvokeAsync(async () => await AddToLibraryInternal(workflowId, activityId, ct));
                return true;
            });

        public AppDomainAwaitable<bool> RefreshLibraryContent(string workflowId, IReadOnlyCollection<string> activityIds)
            => new AppDomainAwaitable<bool>(async ct =>
            {
                await _dispatcherService.InvokeAsync(async () => await ReloadInternal(workflowId, activityIds, ct));
                return true;
            });

        internal async Task AddToLibraryInternal(string workflowId, string activityId, CancellationToken ct)
        {
            // Only the first resolved designer is used; nothing happens if the activity cannot be
            // found, is not an object-reference designer, or never loads.
            var designer = (await ResolveDesigner(workflowId, new[] { activityId }, ct)).FirstOrDefault();
            if (designer is null)
                return;

            await _objectBrowserService.AddToLibrary(designer);

            // mark that the current activity was updated; refresh property grid
            var workflowDesigner = _designerRepository.GetDesigner(workflowId);
            // The designer is looked up again by workflow id, and the notification uses its file
            // path; a missing designer skips the notification.
            if (workflowDesigner != null)
            {
                _designerMonitorDispatcher.NotifyRefreshProjectReferencesRequired(workflowDesigner.FilePath);
            }
        }

        internal async Task ReloadInternal(string workflowId, IReadOnlyCollection<string> activityIds, CancellationToken ct)
        {
            // Already-loaded mode does not scroll or wait, so designers that are currently
            // unloaded are skipped rather than refreshed.
            foreach (var designer in await ResolveDesigner(workflowId, activityIds, ct, onlyIfAlreadyLoaded: true))
                await _objectBrowserService.RefreshLibraryContent(designer);
        }

        private async Task<bool> BringIntoView(ModelItem targetModelItem, CancellationToken ct, string callerMethod)
        {
            // Focuses and selects the item, then polls until its View is non-null; returns false
            // if that does not happen within the wait limit.
            targetModelItem.Focus();
            _designerSelection.SelectOnly(targetModelItem.GetEditingContext(), targetModelItem);

            var loaded = await WaitUntil(() => targetModelItem.View != null, ct);

            if (!loaded)
            {
                Trace.TraceError($"{callerMethod}: model item has no view");
                return false;
            }

            return true;
        }

        private async Task<IReadOnlyCollection<DependencyObject>> ResolveDesigner(string workflowId, IReadOnlyCollection<string> activityIds, CancellationToken ct, bool onlyIfAlreadyLoaded = false, [CallerMemberName] string callerMethod = null)
        {
            // Empty result returned when the designer or the model root is missing.
            var result = new List<DependencyObject>(0);
            var designer = _designerRepository.GetDesigner(workflowId);
            if (designer is null)
            {
                Trace.TraceError($"{callerMethod}: Failed to retrieve designer");
                return result;
            }

            var modelService = designer.GetService<IModelService>();
            var root = modelService.Root;
            if (root is null)
            {
                Trace.TraceError($"{callerMethod}: The workflow is empty");
                return result;
            }

            // Duplicate ids collapse in the set, and any model item whose activity id is in the
            // set is matched.
            var uniqueActivityIds = activityIds.ToHashSet();
            var activities = modelService
                .Find(root, typeof(Activity))
                .Where(modelItem =>
                {
                    // Items whose value is not an Activity or whose Id is null are never matched.
                    var id = (modelItem.GetCurrentValue() as Activity)?.Id;
                    return id != null && uniqueActivityIds.Contains(id);
                });

            foreach (var targetModelItem in activities)
            {
                // In add mode, an item that never gets a view is skipped and the loop moves on to
                // the next match.
                if (!onlyIfAlreadyLoaded)
                    if (!await BringIntoView(targetModelItem, ct, callerMethod))
                        continue;

                if (targetModelItem.View is not FrameworkElement designerControl)
                {
                    Trace.TraceError($"{callerMethod}: model item has no view");
                    continue;
                }

                // Views of other designer types are skipped with an informational trace rather
                // than an error.
                if (!_objectBrowserService.IsObjectReferencesDesigner(designerControl))
                {
                    Trace.TraceInformation($"{callerMethod}: {designerControl.GetType()} is not an object reference designer");
                    continue;
                }

                var designerWrapper = _frameworkElementWrapperFactory(designerControl);
                // Refresh mode checks IsLoaded once, while add mode polls until the designer
                // loads.
                if (onlyIfAlreadyLoaded)
                {
                    if (!designerWrapper.IsLoaded)
                        continue;
                }
                else
                {
                    var loaded = await WaitUntilDesignerLoads(designerWrapper, ct, callerMethod);

                    if (!loaded)
                    {
                        Trace.TraceError($"{callerMethod}: {designerControl.GetType()} timeout waiting for the activity designer to load");
                        // A load timeout stops the whole loop, so later matches are not tried and
                        // only the designers already collected are returned.
                        break;
                    }
                }

                result.Add(designerControl);
            }

            return result;
        }


        /// <summary>
        /// The condition is checked before each delay, so one that is already true returns without
        /// waiting.
        /// </summary>
        private async Task<bool> WaitUntil(Func<bool> checkCompleted, CancellationToken ct)
        {
            // 25 * 200ms  = 5000ms
            int stepCount = WaitStepCount;

            // stepCount-- > 0 allows at most 25 delays; for example, a condition that turns true
            // after the third delay ends the loop after about 600 ms.
            while (!checkCompleted() && stepCount-- > 0)
                await _taskService.Delay(WaitLoadStep, ct);

            // The final check decides the result, so a condition that becomes true during the last
            // delay still returns true.
            return checkCompleted();
        }

        private async Task<bool> WaitUntilDesignerLoads(IFrameworkElement designerWrapper, CancellationToken ct, string callerMethod)
        {
            // Polls the wrapper's IsLoaded flag with the same step limit as WaitUntil.
            var isReady = await WaitUntil(() => designerWrapper.IsLoaded, ct);
            if (!isReady)
                return false;
            return true;
        }
    }
}
