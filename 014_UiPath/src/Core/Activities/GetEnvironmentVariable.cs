/*
 * Returns a value by name. If the name exactly matches, case-sensitively, a public property of
 * System.Environment, that property's value is returned as text; otherwise the process environment
 * variable is read. For example, "MachineName" yields Environment.MachineName, while "PATH" falls
 * through to GetEnvironmentVariable. An unknown variable yields null.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// UiPath.Core.Activities.GetEnvironmentVariable
    /// </summary>
    public class GetEnvironmentVariable : CodeActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Variable { get; set; }

        [Category("Output")]
        public OutArgument<string> VariableValue { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            if (typeof(Environment).GetProperties().Select(x => x.Name).Contains(Variable.Get(context)))
            {
                VariableValue.Set(context, typeof(Environment).GetProperty(Variable.Get(context)).GetValue(null, null).ToString());
            }
            else
            {
                VariableValue.Set(context, Environment.GetEnvironmentVariable(Variable.Get(context)));
            }
        }
    }
}
