/*
 * Contract for working with trigger activities: it recognises trigger types, checks a model tree
 * for triggers, gets a designer's trigger constraints and validates triggers after a model change,
 * taking a refresh callback.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface ITriggerService
    {
        bool IsTriggerActivity(Type type);

        bool HasTriggers(ModelItem root);

        IEnumerable<TriggerConstraint> GetTriggerConstraints(WorkflowDesigner designer);

        void ValidateTriggers(ModelChangeInfo modelChangeInfo, string workflowFilePath, Action refresh);
    }
}
