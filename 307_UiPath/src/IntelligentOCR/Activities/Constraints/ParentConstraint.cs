/*
 * Builds a workflow validation constraint that accepts an activity only when its nearest parent's
 * exact runtime type is one of the given types. The constraint body fetches the parent chain and
 * sets a flag when the first parent matches. It then asserts that flag with the validation
 * message.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UiPath.IntelligentOCR.Activities.Properties;

// ReSharper disable CheckNamespace

namespace UiPath.IntelligentOCR.Activities.Constraints
{
#region class ParentConstraint
static internal class ParentConstraint
{
    internal static Constraint CheckThatParentsAreOfType<ActivityType>(Type[] parentTypes, string validationMessage = null)
        where ActivityType : System.Activities.Activity
    {
        // Without a message, the resource text is filled with the type names joined by " or "; for
        // example, types named A and B give "A or B".
        validationMessage = validationMessage ?? string.Format(CultureInfo.CurrentCulture, UiPath_IntelligentOCR_Activities.ValidateParentError,
                                                    string.Join( " or ", parentTypes.Select(p => p.Name)));

        var context = new DelegateInArgument<ValidationContext>();
        // Starts false as the bool default, so validation fails unless the If below sets it to
        // true.
        var isValid = new Variable<bool>();
        var activity = new DelegateInArgument<ActivityType>();
        var parentList = new Variable<IEnumerable<System.Activities.Activity>>();
        // Only ElementAt(0) is checked, and GetType().Equals requires an exact match. A subclass
        // of a listed type fails, and so does a listed type further up the chain. An activity with
        // no parent fails through Any().
        var amIValid = new InArgument<bool>(ctx => parentList.Get(ctx).Any() && parentTypes.Any(p => parentList.Get(ctx).ElementAt(0).GetType().Equals(p)));

        return new Constraint<ActivityType>
        {
            Body = new ActivityAction<ActivityType, ValidationContext>
            {
                Argument1 = activity,
                Argument2 = context,
                Handler = new Sequence
                {
                    Variables =
                        {
                            isValid,
                            parentList
                        },
                    Activities =
                        {
                            new Assign<IEnumerable<System.Activities.Activity>>
                            {
                                To = parentList,
                                Value = new GetParentChain
                                {
                                    ValidationContext = context
                                }
                            },
                            new If
                            {
                                Condition = amIValid,
                                Then = new Assign<bool>
                                {
                                    Value = true,
                                    To = isValid
                                }
                            },
                            new AssertValidation
                            {
                                Assertion = isValid,
                                Message = validationMessage
                            }
                        }
                }
            }
        };
    }
}
#endregion
}
