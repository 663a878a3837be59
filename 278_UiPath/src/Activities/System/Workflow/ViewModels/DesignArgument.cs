/*
 * Marks a design property of any type as supporting expressions by overriding SupportsExpressions
 * to true.
 */
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class DesignArgument<T> : DesignProperty<T>
    {
        public override bool SupportsExpressions => true;
    }
}
