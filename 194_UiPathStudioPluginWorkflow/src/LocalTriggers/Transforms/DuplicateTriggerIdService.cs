/*
 * Records each added trigger's id with the workflow it came from, and reports every workflow whose
 * id was also recorded by another entry; Reset clears the map between runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Platform.Triggers;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Transforms
{
    public class DuplicateTriggerIdService : IDuplicateTriggerIdService
    {
        private readonly Dictionary<string, List<string>> _ids = new Dictionary<string, List<string>>();

        public void Add(Activity trigger, string workflow)
        {
            // Activities that do not implement ITriggerIdentity, or have a null id, are ignored.
            if (trigger is ITriggerIdentity triggerActivity && triggerActivity.TriggerId != null)
            {
                if (!_ids.ContainsKey(triggerActivity.TriggerId))
                {
                    _ids[triggerActivity.TriggerId] = new List<string>();
                }
                _ids[triggerActivity.TriggerId].Add(workflow);
            }
        }

        public bool Validate(out List<string> offendingWorkflows)
        {
            // With id A from w1 and w2 and id B from w3, the result is w1 and w2, and Validate
            // returns false.
            offendingWorkflows = _ids.Where(i => i.Value.Count > 1).SelectMany(t => t.Value).ToList();

            return !offendingWorkflows.Any();
        }

        public void Reset()
        {
            _ids.Clear();
        }
    }
}
