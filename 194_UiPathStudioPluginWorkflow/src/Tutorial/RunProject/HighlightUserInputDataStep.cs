/*
 * Highlights both Type Into activities. On Next, it asks the service to turn the Text argument of
 * each one into a literal string before completing through the base step.
 */
using UiPath.Studio.Tutorial.Shared.Services;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class HighlightUserInputDataStep : HighlightActivityStep
    {
        /// <summary>
        /// Name of the argument that is converted on both activities.
        /// </summary>
        internal const string TextPropertyName = "Text";
        public HighlightUserInputDataStep(HighlightActivityBehavior behavior)
            : base(behavior, 
                  "HighlightInsertUserData", 
                  TutorialStrings.RunProject_TypeInto_Title,
                    TutorialStrings.RunProject_TypeInto_Message)
        {
            this._activityIdRefs = new[] { "TypeIntoName", "TypeIntoBirthMonth" };
        }


        public override System.Threading.Tasks.Task NextExecute()
        {
            // Each call is a no-op when no workflow document is active, or when the argument is
            // missing or already a literal.
            _behavior.TryEnsureLiteral("TypeIntoName", TextPropertyName);
            _behavior.TryEnsureLiteral("TypeIntoBirthMonth", TextPropertyName);

            return base.NextExecute();
        }
    }
}
