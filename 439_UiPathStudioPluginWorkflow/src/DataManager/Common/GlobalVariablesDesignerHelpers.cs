using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.DataManager.Common
{
    public static class GlobalVariablesDesignerHelpers
    {
        public static readonly Sequence GlobalRootSequence = new Sequence { DisplayName = strings.DataManager_GlobalVariables_ScopeName };
        /// <summary>
        /// The global scope is recognized by reference identity with this single static instance,
        /// so it must never be replaced or recreated.
        /// </summary>
        public static readonly ActivityBuilder GlobalRoot = new ActivityBuilder { Implementation = GlobalRootSequence };

        /// <summary>
        /// Determines whether an object represents an activity from the global scope.
        /// By convention, the activities of the global scope are descendants of a <see cref="Sequence"/> which is the implementation of an <see cref="ActivityBuilder"/> displayed as "Global" by <see cref="VariablesHeaderDesigner"/>.
        /// </summary>
        public static bool IsInGlobalScope(this ModelItem modelItem) => modelItem?.Root.GetCurrentValue() == GlobalRoot;
    }
}
