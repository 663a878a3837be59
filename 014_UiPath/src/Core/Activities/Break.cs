/*
 * Exits a loop. The constructor adds a validation constraint that needs some ancestor to be a
 * ForEach<T>, or a class whose direct base is one. BreakConstraint gets the ancestors from
 * GetParentChain and reports an error if none of them match. At run time Execute looks up a
 * bookmark that an enclosing loop publishes as an execution property. It resumes that bookmark and
 * then creates an unnamed bookmark of its own, which keeps this activity executing instead of
 * completing.
 */
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.ComponentModel;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    public class Break : NativeActivity
    {
        //need canInduceIdle to BreakBookmark to work properly
        protected override bool CanInduceIdle => true; 

        public Break()
        {
            DelegateInArgument<Break> constraintArg = new DelegateInArgument<Break> { Name = "constraintArg" };
            DelegateInArgument<ValidationContext> validationContext = new DelegateInArgument<ValidationContext> { Name = "validationContext" };
            // Argument1 receives the Break being validated, and Argument2 receives the validation
            // context that GetParentChain uses to list the ancestors.
            Constraint<Break> constraint = new Constraint<Break>()
            {
                Body = new ActivityAction<Break, ValidationContext>()
                {
                    Argument1 = constraintArg,
                    Argument2 = validationContext,
                    Handler = new BreakConstraint
                    {
                        ParentChain = new GetParentChain()
                        {
                            ValidationContext = validationContext
                        }
                    }
                }
            };
            Constraints.Add(constraint);
        }

        class BreakConstraint : NativeActivity<bool>
        {
            [RequiredArgument]
            [DefaultValue(null)]
            public InArgument<IEnumerable<Activity>> ParentChain { get; set; }

            protected override void CacheMetadata(NativeActivityMetadata metadata)
            {
                // The last constructor argument marks ParentChain as required, so validation
                // reports an error if it is not bound.
                RuntimeArgument runtimeArgument = new RuntimeArgument("ParentChain", typeof(IEnumerable<Activity>), ArgumentDirection.In, true);
                metadata.Bind(ParentChain, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }

            protected override void Execute(NativeActivityContext context)
            {
                // Stops at the first matching ancestor. For example, with Break inside a Sequence
                // inside ForEachRow: ForEachRow is not generic, but its direct base
                // ForEach<DataRow> is, so it matches.
                foreach (Activity act in ParentChain.Get(context))
                {
                    if (IsForEach(act))
                    {
                        return;
                    }
                }
                // The false argument makes this an error rather than a warning.
                Constraint.AddValidationError(context, new ValidationError("Activity can only be placed inside a ForEach", false));
            }

            private bool IsForEach(Activity act)
            {
                if (act == null)
                    return false;

                // Only the type itself and its direct base are checked. A class two inheritance
                // levels below ForEach<T> does not match.
                if (act.GetType().IsGenericType)
                {
                    return act.GetType().GetGenericTypeDefinition().Equals(typeof(ForEach<>));
                }
                else
                {
                    return act.GetType().BaseType != null && act.GetType().BaseType.IsGenericType ?
                        act.GetType().BaseType.GetGenericTypeDefinition().Equals(typeof(ForEach<>)) : false;
                }
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            // The property name comes from a resource string. A Break that runs outside a loop
            // finds no property under this name.
            var bookmark = (Bookmark)context.Properties.Find(UiPath.Core.Activities.Properties.Resources.BreakBookmark);
            if (bookmark == null)
            {
                //If not in a loop, do nothing
                return;
            }

            context.ResumeBookmark(bookmark, null);

            // An unnamed bookmark keeps this activity from completing. Creating it is only allowed
            // because CanInduceIdle returns true.
            context.CreateBookmark();
        }
    }
}
