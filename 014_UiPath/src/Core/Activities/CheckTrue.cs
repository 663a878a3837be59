/*
 * Asserts that a Boolean is true, the mirror image of CheckFalse. The implementation is an If with
 * no Then branch, whose Else throws a CheckpointException carrying ErrorMessage. A false
 * Expression therefore throws, and a true one lets the activity finish with no effect.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Linq.Expressions;
using System.ComponentModel;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Properties;
using LinqExpression = System.Linq.Expressions.Expression;

namespace UiPath.Core.Activities
{
    public class CheckTrue : Activity
    {
        [RequiredArgument]
        public InArgument<bool> Expression { get; set; }
        public InArgument<string> ErrorMessage { get; set; }

        public CheckTrue() : base()
        {
            // Implementation is a delegate, so the tree is built when the runtime calls it, and it
            // picks up the DisplayName current at that time.
            this.Implementation = CreateImplementation;
        }

        /// <summary>
        /// The Else exception is built from an expression tree equivalent to ctx =&gt; new
        /// CheckpointException(this.ErrorMessage.Get(ctx)). For example, Expression = false with
        /// ErrorMessage = "bad total" throws CheckpointException("bad total").
        /// </summary>
        private Activity CreateImplementation()
        {
            ParameterExpression context = LinqExpression.Parameter(typeof(ActivityContext), "context");
            return new If()
            {
                Condition = (InArgument<bool>)new ArgumentValue<bool>(nameof(CheckTrue.Expression)),
                Else = new Throw()
                {
                    DisplayName = this.DisplayName,
                    Exception = new LambdaValue<Exception>(LinqExpression.Lambda<Func<ActivityContext, Exception>>(LinqExpression.New(typeof(CheckpointException).GetConstructor(new Type[] { typeof(String) }), new LinqExpression[] { LinqExpression.Call(LinqExpression.Property(LinqExpression.Constant(this, typeof(CheckTrue)), typeof(CheckTrue).GetMethod("get_" + nameof(ErrorMessage), new Type[] { })), typeof(InArgument<string>).GetMethod("Get", new Type[] { typeof(ActivityContext) }), context) }), context)),
                }
            };
        }

    }
}
