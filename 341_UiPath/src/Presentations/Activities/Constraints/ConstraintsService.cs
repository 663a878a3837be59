/*
 * Builds the validation constraint, through ActivityConstraints.HasParentType, that ties an
 * activity to a PowerPointApplicationScope parent and reports PresentationCardRequired otherwise.
 */
using System.Activities;
using System.Activities.Validation;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities.Constraints
{
    internal class ConstraintsService : IConstraintsService
    {
        #region Validation Constraints

        public Constraint GetPresentationScopeConstraint()
        {
            return ActivityConstraints.HasParentType<Activity, PowerPointApplicationScope>(Resources.PresentationCardRequired);
        }

        #endregion
    }
}
