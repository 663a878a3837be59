/*
 * Tutorial step that highlights the single activity with IdRef GetText. It relies entirely on
 * HighlightActivityStep for finding, scrolling to and outlining the activity, and adds only its
 * own step id, title and message.
 */
using UiPath.Studio.Plugin.Workflow.Tutorial.RunProject;
using UiPath.Studio.Tutorial.Shared.Services;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class HighlightGetTextStep : HighlightActivityStep
    {
        public HighlightGetTextStep(HighlightActivityBehavior behavior)
            : base(behavior, 
                  "HighlightGetText", 
                  TutorialStrings.RunProject_GetText_Title, 
                  TutorialStrings.RunProject_GetText_Message)
        {
            this._activityIdRefs = new[] { "GetText" };
        }
    }
}
