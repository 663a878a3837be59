using System;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    internal static class MenuFactoryHelpers
    {
        /// <summary>
        /// Static, so it is shared by every editor instance for the life of the process.
        /// </summary>
        public static bool WorkspaceMessageShown { get; set; }

        /// <summary>
        /// Checks if the expression editor is used for selecting ${AppName} from workspace and autosave is off 
        /// </summary>
        /// <param name="workspaceOptions">The workspace options used in Business try catch or Business rule</param>
        /// <param name="variableName">Selected variable name by user</param>
        /// <param name="targetProperty">The currently opened expression editor's ModelProperty</param>
        internal static bool IsTargetingWorkspaceWithSaveChangesOff(BusinessWorkbookOptions workspaceOptions, string variableName, ModelProperty targetProperty)
        {
            // User did not select the button to guide him to this edge case
            if (variableName != workspaceOptions.NameForLater)
                return false;

            // Autosave is ON, no need to show the dialog
            if (workspaceOptions.AutoSave)
                return false;

            // The variable name must resolve to exactly one variable in scope
            if (targetProperty.Parent.GetAllVariablesToRoot().Count(v => v.GetName() == variableName) != 1)
                return false;

            // Out and InOut arguments always show the message; other properties only when their metadata asks for it
            var direction = targetProperty.PropertyType.DirectionFromType();
            // Any direction other than Out and InOut, including In, warns only when the property
            // metadata carries the UserNotificationWarnIfWorkspace entry.
            if (!(direction is System.Activities.ArgumentDirection.InOut || direction is System.Activities.ArgumentDirection.Out))
            {
                var metadata = MetadataInfoUtils.GetMetadata(targetProperty);

                // Both the key and the value must match exactly; the comparison is case-sensitive.
                return metadata.Any(kvp => kvp.Item1 == "UserNotification" && kvp.Item2 == "UserNotificationWarnIfWorkspace");
            }

            return true;
        }
    }
}
