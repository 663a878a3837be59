using System;
using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Runs a PowerShell command (or script) with its parameters, the session variables (in values set before the
    /// run, out values read after it) and the input objects; the output objects, converted to T, are the result.
    /// </summary>
    public class InvokePowerShell<T> : CodeActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> CommandText { get; set; }

        [Category("Input")]
        public bool IsScript { get; set; }

        [Category("Input")]
        public InArgument<Collection<PSObject>> Input { get; set; }

        [Category("Input")]
        public Dictionary<string, InArgument> Parameters { get; set; } = new Dictionary<string, InArgument>();

        [Category("Input")]
        public Dictionary<string, Argument> PowerShellVariables { get; set; } = new Dictionary<string, Argument>();

        [Category("Output")]
        public OutArgument<Collection<T>> Output { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            foreach (var pair in Parameters ?? new Dictionary<string, InArgument>())
            {
                var runtimeArgument = new RuntimeArgument(pair.Key, pair.Value.ArgumentType, ArgumentDirection.In);
                metadata.Bind(pair.Value, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }
            foreach (var pair in PowerShellVariables ?? new Dictionary<string, Argument>())
            {
                var runtimeArgument = new RuntimeArgument("Variable_" + pair.Key, pair.Value.ArgumentType, pair.Value.Direction);
                metadata.Bind(pair.Value, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }
        }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                using (var powerShell = PowerShell.Create())
                {
                    var command = CommandText.Get(context);
                    if (IsScript)
                        powerShell.AddScript(command);
                    else
                        powerShell.AddCommand(command);
                    foreach (var pair in Parameters ?? new Dictionary<string, InArgument>())
                    {
                        powerShell.AddParameter(pair.Key, pair.Value.Get(context));
                    }
                    var variables = PowerShellVariables ?? new Dictionary<string, Argument>();
                    foreach (var pair in variables.Where(v => v.Value.Direction != ArgumentDirection.Out))
                    {
                        powerShell.Runspace.SessionStateProxy.SetVariable(pair.Key, pair.Value.Get(context));
                    }
                    var input = Input.Get(context);
                    var results = input == null ? powerShell.Invoke() : powerShell.Invoke(input);
                    if (powerShell.HadErrors && powerShell.Streams.Error.Count > 0)
                    {
                        throw powerShell.Streams.Error[0].Exception ?? new InvalidOperationException(powerShell.Streams.Error[0].ToString());
                    }
                    foreach (var pair in variables.Where(v => v.Value.Direction != ArgumentDirection.In))
                    {
                        pair.Value.Set(context, powerShell.Runspace.SessionStateProxy.GetVariable(pair.Key));
                    }
                    Output.Set(context, new Collection<T>(results.Select(ConvertResult).ToList()));
                }
            }
            catch
            {
                if (ContinueOnError.Get(context))
                {
                    return;
                }
                throw;
            }
        }

        static T ConvertResult(PSObject result)
        {
            if (result is T self)
                return self;
            if (result?.BaseObject is T value)
                return value;
            return (T)LanguagePrimitives.ConvertTo(result, typeof(T));
        }
    }

    /// <summary>The earlier PowerShell activity (hidden from the toolbox): output objects as they come.</summary>
    public class ExecutePowerShell : InvokePowerShell<PSObject>
    {
    }
}
