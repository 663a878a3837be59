/*
 * Builds a nested activity tree that reads a UiElement's position and outputs its rectangle. It
 * resolves the element into a variable, then reads the "position" attribute into a Region
 * variable. It copies the Region's rectangle into the Rectangle output only when both the Region
 * and its Rectangle value exist; otherwise Rectangle stays unassigned. Any exception either ends
 * the activity quietly when ContinueOnError is true or is rethrown.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.ComponentModel;
using System.Drawing;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Gets the position (in absolute coordinates) of a UiElement.
    /// </summary>
    public class GetPosition : ElementActivity
    {
        /// <summary>
        ///     The UiElement's position in absolute coordinates.
        /// </summary>
        [Category("Output")]
        public OutArgument<Rectangle> Rectangle { get; set; }

        public GetPosition()
        {
            // The variables and delegate argument are created once here and shared by the
            // activities the Implementation lambda builds.
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");
         
            Variable<Region> position = new Variable<Region>();

            // The lambda reads Target and DisplayName when the implementation is built, not when
            // the constructor runs. The Rectangle output is reached by name through
            // ArgumentReference.
            Implementation = () => new TryCatch {
                Try = new Sequence
                {
                    Variables = { targetElement, position },
                    Activities =
                    {
                        new GetElementActivity { UiElement = targetElement, Target = Target},
                        new GetElementAttribute()
                        {
                            Attribute = "position",
                            Element = targetElement,
                            Result = new OutArgument<Region>(position)
                        },
                        new If
                        {
                            Condition = new InArgument<bool>(ctx => position.Get(ctx) != null && position.Get(ctx).Rectangle.HasValue),
                            Then = new Assign<Rectangle>
                            {
                                To = new OutArgument<Rectangle>(new ArgumentReference<Rectangle>("Rectangle")),
                                Value = new InArgument<Rectangle>(ctx => position.Get(ctx).Rectangle.Value)
                            }
                        }
                    }
                },
                Catches =
                {
                    new Catch<Exception>
                    {
                        // The exception delegate argument receives the caught exception so that
                        // Throw can rethrow that same object. The If has no Then branch, so a true
                        // ContinueOnError simply ends the activity.
                        Action = new ActivityAction<Exception>
                        {
                            Argument = exception,
                            Handler = new If
                            {
                                Condition = new InArgument<bool>(context => ContinueOnError.Get(context)),
                                Else = new Throw
                                {
                                    Exception = new InArgument<Exception>(context => exception.Get(context)),
                                    DisplayName = DisplayName
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
