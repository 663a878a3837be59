/*
 * Asserts that a Boolean is false. The implementation is an If whose Then branch throws a
 * CheckpointException carrying ErrorMessage. A true Expression therefore throws, and a false one
 * lets the activity finish with no effect.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Linq.Expressions;
using System.ComponentModel;
using UiPath.Core;
using LinqExpression = System.Linq.Expressions.Expression;

namespace UiPath.Core.Activities
{
    public class CheckFalse : Activity
    {

        [RequiredArgument]
        public InArgument<bool> Expression { get; set; }
        public InArgument<string> ErrorMessage { get; set; }

        public CheckFalse() : base()
        {
            // Implementation is a delegate, so the If tree is built when the runtime calls it. The
            // DisplayName copied onto Throw is the one set at that point.
            this.Implementation = CreateImplementation;
        }

        /// <summary>
        /// The exception comes from an expression tree equivalent to ctx =&gt; new
        /// CheckpointException(this.ErrorMessage.Get(ctx)), and it is evaluated only when the Then
        /// branch runs. ArgumentValue reads the Expression argument by its property name. For
        /// example, Expression = true with ErrorMessage = "x" throws CheckpointException("x").
        /// </summary>
        private Activity CreateImplementation()
        {
            ParameterExpression context = LinqExpression.Parameter(typeof(ActivityContext), "context");
            return new If()
            {
                Condition = (InArgument<bool>)new ArgumentValue<bool>(nameof(CheckFalse.Expression)),
                Then = new Throw()
                {
                    DisplayName = this.DisplayName,
                    Exception = new LambdaValue<Exception>(LinqExpression.Lambda<Func<ActivityContext, Exception>>(LinqExpression.New(typeof(CheckpointException).GetConstructor(new Type[] { typeof(String) }), new LinqExpression[] { LinqExpression.Call(LinqExpression.Property(LinqExpression.Constant(this, typeof(CheckFalse)), typeof(CheckFalse).GetMethod("get_" + nameof(ErrorMessage), new Type[] { })), typeof(InArgument<string>).GetMethod("Get", new Type[] { typeof(ActivityContext) }), context) }), context)),
                }
            };
        }

    }
}
