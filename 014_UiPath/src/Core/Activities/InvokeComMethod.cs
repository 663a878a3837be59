using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Creates the COM object that the ProgID (else the CLSID) names and calls its method with the arguments in the
    /// order given; the method's return value is the result.
    /// </summary>
    public class InvokeComMethod : CodeActivity
    {
        [Category("Target")]
        public InArgument<string> ProgID { get; set; }

        [Category("Target")]
        public InArgument<string> CLSID { get; set; }

        [RequiredArgument]
        [Category("Target")]
        public InArgument<string> MethodName { get; set; }

        [Category("Input")]
        public Dictionary<string, Argument> Arguments { get; set; } = new Dictionary<string, Argument>();

        [Category("Options")]
        public BindingFlags BindingFlags { get; set; } = BindingFlags.InvokeMethod;

        [Category("Output")]
        public OutArgument<object> Result { get; set; }

        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            foreach (var pair in Arguments ?? new Dictionary<string, Argument>())
            {
                var runtimeArgument = new RuntimeArgument(pair.Key, pair.Value.ArgumentType, pair.Value.Direction);
                metadata.Bind(pair.Value, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }
        }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                var progId = ProgID.Get(context);
                var type = !string.IsNullOrEmpty(progId) ? Type.GetTypeFromProgID(progId, true) : Type.GetTypeFromCLSID(new Guid(CLSID.Get(context)), true);
                var target = Activator.CreateInstance(type);
                var arguments = (Arguments ?? new Dictionary<string, Argument>()).ToList();
                var values = arguments.Select(a => a.Value.Direction == ArgumentDirection.Out ? null : a.Value.Get(context)).ToArray();
                var result = type.InvokeMember(MethodName.Get(context), BindingFlags | BindingFlags.InvokeMethod, null, target, values);
                for (var i = 0; i < arguments.Count; i++)
                {
                    if (arguments[i].Value.Direction != ArgumentDirection.In)
                    {
                        arguments[i].Value.Set(context, values[i]);
                    }
                }
                Result.Set(context, result);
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
    }
}
