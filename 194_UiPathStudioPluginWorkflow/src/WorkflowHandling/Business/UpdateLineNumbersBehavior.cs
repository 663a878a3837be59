/*
 * Recomputes activity line numbers after designer model changes, batched by two 500 ms timers. An
 * added item queues its parent container and arms the add timer, and a removal arms the delete
 * timer. When the add timer fires, each distinct queued parent has its line numbers computed in
 * the handler and applied through the dispatcher. The delete timer recomputes everything from the
 * root. Both handlers share one lock, so their computations never run at the same time, and both
 * use the designer owner from the most recent Execute call.
 */
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using UiPath.Studio.Contracts.Desktop.MVVM;
    using Extensions;
    using Wrappers;
    using UiPath.Studio.Plugin.Workflow.Wrappers;
    using ITimer = UiPath.Studio.Plugin.Workflow.Wrappers.ITimer;

    using System.Activities.Presentation;
    using System.Activities.Presentation.Model;
    using System.Activities.Presentation.Services;
    using System.Diagnostics;


    class UpdateLineNumbersBehavior : ModelService_ModelChangedBehavior
    {
        public UpdateLineNumbersBehavior(IDispatcherService dispatcherService, ITimerFactory timerFactory)
        {
            _dispatcherService = dispatcherService;
            _timerFactory = timerFactory;
            // Each timer is created once with a 500 ms interval. Execute only arms a timer and the
            // elapsed handlers disarm it, so changes that arrive while it is armed are handled
            // together.
            _deleteTimer = InitializeTimer(DeleteTimer_Elapsed);
            _addTimer = InitializeTimer(AddTimer_Elapsed);
        }
        public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
        {
            // Overwritten on every change. The timer handlers read it later, so they work on the
            // owner of the latest change.
            _designerOwner = designerOwner;
            switch (contextObject.ModelChangeInfo.ModelChangeType)
            {
                case ModelChangeType.CollectionItemAdded:
                    // Additions whose value has no parent container are not queued.
                    var parentModelItem = contextObject.ModelChangeInfo.Value.GetParentContainer();
                    if (parentModelItem != null)
                    {
                        // The same lock guards the list and the add timer's state. A parent added
                        // during a flush either lands in that batch or re-arms the timer for the
                        // next one.
                        lock(_addedActivitiesSync)
                        {
                            _addedActivityParents.Add(parentModelItem);
                            _addTimer.Enabled = true;
                        }
                    }
                    break;
                case ModelChangeType.CollectionItemRemoved:
                    // Removals are not tracked per item. Any removal leads to a full recomputation
                    // from the root.
                    _deleteTimer.Enabled = true;
                    break;
            }
        }


        private ITimer InitializeTimer(EventHandler elapsedEventHandler)
        {
            var timer = _timerFactory.Create(new TimerSettings {Interval = 500});
            timer.Elapsed += elapsedEventHandler;
            return timer;
        }

        private void AddTimer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                IEnumerable<ModelItem> addedActivitiesParents;
                lock (_addedActivitiesSync)
                {
                    // Duplicates are removed, so a parent that received several items within one
                    // interval is processed once.
                    addedActivitiesParents = _addedActivityParents.Distinct().ToArray();
                    _addedActivityParents.Clear();
                    _addTimer.Enabled = false;
                }
                lock (_getLineNumberSync)
                {
                    ProcessAddActivityEvents(addedActivitiesParents);
                }
            }
            catch (ObjectDisposedException ex)
            {
                // If an object is disposed during processing, the error is traced and the batch is
                // dropped. The queue was already cleared above.
                Trace.TraceError(ex.ToString());
            }
        }

        private void ProcessAddActivityEvents(IEnumerable<ModelItem> addedActivitiesParents)
        {
            IEnumerable<ModelItem> updatedParents = Enumerable.Empty<ModelItem>();

            ModelService modelService = ((IWorkflowDesignerCommon)_designerOwner).GetModelService();
            foreach (var activityParent in addedActivitiesParents)
            {
                // A parent is skipped when its headerless sequence container already appeared as a
                // key in an earlier parent's result in this batch, since that container's numbers
                // were just produced.
                var headerlessParent = activityParent.GetHeaderlessSequenceParentContainer();

                if (headerlessParent != null && updatedParents.Contains(headerlessParent))
                {
                    continue;
                }

                var lineNumbers = GetLineNumbers(activityParent, modelService);
                if (lineNumbers == null)
                {
                    continue;
                }

                // Only applying the numbers is posted to the dispatcher. Computing them stays in
                // this handler.
                _dispatcherService.BeginInvoke(() => lineNumbers.SetLineNumbers(), true);

                // Keys from each result are gathered so later parents can be checked against them.
                // The concatenation is lazy and is re-enumerated on each Contains.
                updatedParents = updatedParents.Concat(lineNumbers.Select(kvp => kvp.Key).Distinct());
            }
        }

        private void DeleteTimer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                lock (_getLineNumberSync)
                {
                    // The timer is disabled before recomputing, so a removal that arrives during
                    // this pass arms it for another full pass.
                    _deleteTimer.Enabled = false;
                    // Unlike the add path, this call has no dispatcher retry, and only
                    // ObjectDisposedException is caught below.
                    var lineNumbers = _designerOwner.GetRootModelItem().GetLineNumbers(((IWorkflowDesignerCommon)_designerOwner).GetModelService());
                    _dispatcherService.BeginInvoke(() => lineNumbers.SetLineNumbers(), true);
                }
            }
            catch (ObjectDisposedException ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        private IEnumerable<KeyValuePair<ModelItem, string>> GetLineNumbers(ModelItem container, ModelService modelService)
        {
            try
            {
                // The first attempt runs on the calling thread. On any exception it is traced and
                // retried synchronously through the dispatcher's Invoke. If that also fails, null
                // is returned and the caller skips the parent.
                return container.GetLineNumbers(modelService);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failed while calculating line numbers on non-UI thread." + Environment.NewLine + " " + ex.ToString() + " " + Environment.NewLine + " Retrying...");
                try
                {
                    IEnumerable<KeyValuePair<ModelItem, string>> lineNumbers = null;
                    _dispatcherService.Invoke(() => lineNumbers = container.GetLineNumbers(modelService), true);
                    return lineNumbers;
                }
                catch (Exception e)
                {
                    Trace.TraceError("Failed while calculating line numbers on UI thread." + Environment.NewLine + " " + e.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// Parents queued since the last add flush, guarded by _addedActivitiesSync.
        /// </summary>
        private readonly Collection<ModelItem> _addedActivityParents = new Collection<ModelItem>();
        private readonly IDispatcherService _dispatcherService;
        private readonly ITimerFactory _timerFactory;
        private readonly ITimer _deleteTimer;
        private readonly ITimer _addTimer;
        private readonly object _addedActivitiesSync = new object();
        /// <summary>
        /// Serializes the two elapsed handlers, so add and delete recomputations never overlap.
        /// </summary>
        private readonly object _getLineNumberSync = new object();
        private IDesignerOwner _designerOwner;
    }
}
