/*
 * Collects trigger activities per workflow; Validate reports offending workflows and Reset clears
 * them.
 */
using System.Activities;
namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    public interface IDuplicateTriggerIdService
    {
        void Add(Activity trigger, string workflow);

        void Reset();

        bool Validate(out List<string> offendingWorkflows);
    }
}
