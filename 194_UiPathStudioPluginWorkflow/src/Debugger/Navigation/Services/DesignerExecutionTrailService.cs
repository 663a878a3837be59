using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services
{
    /// <summary>
    /// The designer service of one open workflow that keeps the marks the runs left on its
    /// activities: one mark per activity, the latest winning. This one takes the execution trail
    /// marks (finished, faulted); derived services widen that with CanUpdateMarking.
    /// </summary>
    public class DesignerExecutionTrailService : IDesignerExecutionTrailService, IDesignerActivityMarkingService
    {
        private readonly Dictionary<string, MarkedModelItem> _markedModelItems = new Dictionary<string, MarkedModelItem>();

        /// <summary>The workflow whose activities are marked (the path of the last trail added).</summary>
        protected string _filePath;

        public IReadOnlyDictionary<string, MarkedModelItem> MarkedModelItems => _markedModelItems;

        public event EventHandler<MarkedModelItem> ActivityMarkingChanged;

        public event EventHandler ActivityMarkingCleared;

        public void AddExecutionTrail(ActivityExecutionTrail executionTrail)
        {
            if (string.IsNullOrEmpty(executionTrail?.ActivityIdRef) || !CanUpdateMarking(executionTrail.TrailType))
            {
                return;
            }

            _filePath = executionTrail.WorkflowPath ?? _filePath;
            var marked = new MarkedModelItem(executionTrail.ActivityIdRef, executionTrail.TrailType);
            _markedModelItems[marked.ActivityId] = marked;
            ActivityMarkingChanged?.Invoke(this, marked);
        }

        public void ClearExecutionTrail()
        {
            _markedModelItems.Clear();
            ActivityMarkingCleared?.Invoke(this, EventArgs.Empty);
        }

        protected virtual bool CanUpdateMarking(ActivityMarkType trailType)
            => trailType == ActivityMarkType.ExecutionTrailFinished || trailType == ActivityMarkType.ExecutionTrailError;
    }
}
