using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using System.Activities.Statements;
using System.Activities.Validation;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// Validation constraints that tie an activity to the kind of activity it must be placed
    /// inside.
    /// </summary>
    public static class ActivityConstraints
    {
        /// <summary>
        /// Matches by type, so a parent whose type derives from TParent also satisfies the
        /// constraint.
        /// </summary>
        public static Constraint HasParentType<TActivity, TParent>(string validationMessage) where TActivity:Activity where TParent:Activity
        => HasParent<TActivity>(p => typeof(TParent).IsAssignableFrom(p.GetType()),validationMessage);
        
        /// <summary>
        /// Matches the parent's full type name, case-insensitively. This allows a check against a
        /// type this assembly cannot reference.
        /// </summary>
        public static Constraint HasParentName<TActivity>(string parentClassName, string validationMessage) where TActivity : Activity
        => HasParent<TActivity>(p => p.GetType().FullName.Equals(parentClassName, StringComparison.InvariantCultureIgnoreCase), validationMessage);

        /// <summary>
        /// Passes if at least one ancestor satisfies the condition. An activity with no parents,
        /// such as the workflow root, always fails, and the validation message is reported.
        /// </summary>
        public static Constraint HasParent<TActivity>(Func<Activity, bool> condition, string validationMessage) where TActivity : Activity
            => AncestorConstraint<TActivity>(condition, validationMessage, true, false);

        /// <summary>
        /// As <see cref="HasParent{TActivity}(Func{Activity, bool}, string)"/>; a warning instead of an
        /// error when <paramref name="isWarning"/> is set.
        /// </summary>
        public static Constraint HasParent<TActivity>(Func<Activity, bool> condition, string validationMessage, bool isWarning) where TActivity : Activity
            => AncestorConstraint<TActivity>(condition, validationMessage, true, isWarning);

        /// <summary>
        /// Passes unless an ancestor satisfies the condition.
        /// </summary>
        public static Constraint HasNoParent<TActivity>(Func<Activity, bool> condition, string validationMessage, bool isWarning = false) where TActivity : Activity
            => AncestorConstraint<TActivity>(condition, validationMessage, false, isWarning);

        /// <summary>
        /// Passes if an ancestor's type name is one of <paramref name="parentNames"/>.
        /// </summary>
        public static Constraint GetCheckParentConstraint<TActivity>(string[] parentNames, string validationMessage) where TActivity : Activity
            => HasParent<TActivity>(p => parentNames.Contains(p.GetType().Name), validationMessage);

        /// <summary>
        /// Passes while the activity has at most <paramref name="maxNumberOfChildren"/> children, as
        /// <paramref name="getChildren"/> lists them.
        /// </summary>
        public static Constraint HasMaxNumberOfChildren<TActivity>(Func<TActivity, IEnumerable<Activity>> getChildren, int maxNumberOfChildren, string validationMessage) where TActivity : Activity
        {
            var argumentValue = new DelegateInArgument<TActivity>();
            return new Constraint<TActivity> {
                Body = new ActivityAction<TActivity, ValidationContext> {
                    Argument1 = argumentValue,
                    Handler = new AssertValidation {
                        Assertion = new InArgument<bool>(ctx => (getChildren(argumentValue.Get(ctx)) ?? Enumerable.Empty<Activity>()).Count() <= maxNumberOfChildren),
                        Message = new InArgument<string>(validationMessage)
                    }
                }
            };
        }

        public static Constraint HasMaxNumberOfChildren(Func<Activity, IEnumerable<Activity>> getChildren, int maxNumberOfChildren, string validationMessage)
            => HasMaxNumberOfChildren<Activity>(getChildren, maxNumberOfChildren, validationMessage);

        /// <summary>
        /// Checks whether an ancestor satisfies the condition: the assertion holds when that answer
        /// is <paramref name="expected"/>.
        /// </summary>
        private static Constraint AncestorConstraint<TActivity>(Func<Activity, bool> condition, string validationMessage, bool expected, bool isWarning) where TActivity : Activity
        {
            var argumentValue = new DelegateInArgument<TActivity>();
            var argumentValidationContext = new DelegateInArgument<ValidationContext> ();
            // Starts at false, so the assertion fails unless the loop finds a match (at true for a
            // constraint that no ancestor may match: a match clears it).
            var elementVariable = new Variable<bool> ("element", !expected);
            var parent = new DelegateInArgument<Activity>();

            return new Constraint<TActivity> {
                Body = new ActivityAction<TActivity, ValidationContext> {
                    Argument1 = argumentValue,
                    Argument2 = argumentValidationContext,
                    Handler = new Sequence {
                        Variables = {
                            elementVariable
                        },
                        Activities = {
                            new ForEach<Activity> {
                                // Walks every ancestor and keeps going after the first match. Once
                                // set, the flag is never changed back.
                                Values = new GetParentChain {
                                    ValidationContext = argumentValidationContext
                                },
                                Body = new ActivityAction<Activity> {
                                    Argument = parent,
                                    Handler = new If {
                                        Condition = new InArgument<bool>(ctx => condition(parent.Get(ctx))),
                                        Then = new Assign<bool> {
                                            Value = expected,
                                            To = elementVariable
                                        }
                                    }
                                }
                            },
                            new AssertValidation {
                                Assertion = elementVariable,
                                Message = new InArgument<string> (validationMessage),
                                IsWarning = isWarning
                            }
                        }
                    }
                }
            };
        }
    }
}
