/*
 * Tutorial step that highlights the single activity with IdRef Click. It reuses
 * HighlightActivityStep's find, scroll and overlay logic with its own step id, title and message.
 */
using UiPath.Studio.Tutorial.Shared.Services;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class HighlightClickStep : HighlightActivityStep
    {
        public HighlightClickStep(HighlightActivityBehavior behavior)
            : base(behavior, 
                  "HighlightClick",
                  TutorialStrings.RunProject_Click_Title,
                  TutorialStrings.RunProject_Click_Message)
        {
            this._activityIdRefs = new[] { "Click" };
        }
    }
}
