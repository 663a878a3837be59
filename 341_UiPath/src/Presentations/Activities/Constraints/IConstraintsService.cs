/*
 * Declares a single method that returns a System.Activities validation Constraint for presentation
 * scope.
 */
using System.Activities.Validation;

namespace UiPath.Presentations.Activities.Constraints;

internal interface IConstraintsService
{
    Constraint GetPresentationScopeConstraint();
}
