/*
 * Supplies a predicate that treats any model item whose variable collection lookup returns
 * non-null as a scope that can hold variables.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    public static class ActivitiesHelper
    {
        public static Predicate<ModelItem> GetAllScopeActivitiesPredicate()
        {
            return (mi) => mi.GetVariableCollection() is not null;
        }
    }
}
