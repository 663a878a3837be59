using System.Activities;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Activities.Utilities
{
    /// <summary>
    /// Design-time constraints that an activity sits inside an activity of a given type.
    /// </summary>
    public static class CheckParentConstraint
    {
        /// <summary>The activity must have a <typeparamref name="TParent"/> among its ancestors.</summary>
        public static Constraint GetCheckParentConstraint<TActivity, TParent>(string validationMessage = null)
            where TActivity : Activity
        {
            return Build<TActivity>(parents => parents.Any(p => p is TParent),
                validationMessage ?? string.Format("{0} can only be placed inside a {1} activity.", typeof(TActivity).Name, typeof(TParent).Name));
        }

        /// <summary>The activity's own parent must be a <typeparamref name="TParent"/>.</summary>
        public static Constraint GetCheckDirectParentConstraint<TActivity, TParent>(string validationMessage)
            where TActivity : Activity
        {
            return Build<TActivity>(parents => parents.FirstOrDefault() is TParent,
                validationMessage ?? string.Format("{0} can only be placed directly inside a {1} activity.", typeof(TActivity).Name, typeof(TParent).Name));
        }

        static Constraint Build<TActivity>(System.Func<IEnumerable<Activity>, bool> isValid, string message)
            where TActivity : Activity
        {
            var element = new DelegateInArgument<TActivity>();
            var context = new DelegateInArgument<ValidationContext>();
            var parents = new Variable<IEnumerable<Activity>>();
            return new Constraint<TActivity>
            {
                Body = new ActivityAction<TActivity, ValidationContext>
                {
                    Argument1 = element,
                    Argument2 = context,
                    Handler = new Sequence
                    {
                        Variables = { parents },
                        Activities =
                        {
                            new Assign<IEnumerable<Activity>>
                            {
                                To = parents,
                                Value = new GetParentChain { ValidationContext = context }
                            },
                            new AssertValidation
                            {
                                Assertion = new InArgument<bool>(env => isValid(parents.Get(env))),
                                Message = new InArgument<string>(message)
                            }
                        }
                    }
                }
            };
        }
    }
}
